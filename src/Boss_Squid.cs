/*
 * Runs a boss squid that sits idle until a player comes within EngagePlayerDistance or it is hit.
 * It then swims to a point ahead and to the right and starts circling. Attacks depend on where the
 * target is: in water the squid uses the base attack, and out of water its tentacle reaches for
 * the player. Damage also reaches the tentacle, which may retract, and setup waits for level
 * loading before saving the start pose for Reset.
 */
using Prinelix;
using Prinelix.Utilities;
using System.Collections;
using System.Collections.Generic;
using MEC;
using UnityEngine;
using Renmelia;

public class Boss_Squid : Piscus_Creature
{
    /// <summary>
    /// Server-posted intro; peers cast the creature to Boss_Squid and run Setup_Intro.
    /// </summary>
    public class ReplicateIntroSetup : MultiplayerMessage
    {
        [Replicate]
        public Piscus_Creature Creature;

        public override void OnPeer() => ((Boss_Squid)Creature).Setup_Intro();
    }

    bool _introSetup;
    [SerializeField]
    Boss_Squid_Tentacle _tentacle;
    Vector3 _goalStartPosition;
    Quaternion _goalStartRotation;
    /// <summary>
    /// Exposed so that replicated tentacle messages can reach the tentacle through the squid.
    /// </summary>
    public Boss_Squid_Tentacle Tentacle => _tentacle;
    protected override void Start()
    {
        base.Start();
        Timing.RunCoroutine(Start_Sequence());
    }
    IEnumerator<float> Start_Sequence()
    {
        while (LevelLoader.IsLoading())
        {
            yield return 0f;
        }
        PostAssetLoad();
    }
    void PostAssetLoad()
    {
        CurrentState = PiscusBehaviour.Idle;
        BiomePosition = transform.position;
        BiomeSize = 100f;
        _goalStartPosition = transform.position;
        _goalStartRotation = transform.rotation;
        SetDifficultyParams();
    }
    protected override void Initialize()
    {
    }
    protected override void SEARCH_FOR_PLAYER()
    {
        var player = PlayerUtilities.FindClosestPlayer(transform.position, Mathf.Infinity);
        CurrentTarget = player;
    }
    /// <summary>
    /// Every hit starts the intro locally (Setup_Intro ignores repeats and posts nothing) and lets
    /// the tentacle react; unlike the eel, damage is always applied.
    /// </summary>
    public override void ApplyDamage(float damageTaken)
    {
        base.ApplyDamage(damageTaken);
        Setup_Intro();
        _tentacle.TakeDamage();
    }
    protected IEnumerator Idle_EnterState()
    {
        CurrentSpeed = 0f;

        Animation.AnimatorController.SetFloat("Speed", 0f);

        transform.LookAt(transform.position + Vector3.up);

        yield break;
    }
    protected void Idle_FixedUpdate()
    {
        SEARCH_FOR_PLAYER();
        if (CurrentTarget == null)
        {
            CurrentState = PiscusBehaviour.Explore;
            return;
        }

        if (!_introSetup)
        {
            if (Vector3.Distance(CurrentTarget.transform.position, transform.position) < EngagePlayerDistance)
            {
                ReplicatedIntroSetup();
            }
        }
        else 
        {
            // After the intro, the squid moves toward the goal set in Setup_Intro and starts
            // circling once within 4 units of it.
            UPDATE_MOVEMENT();
            if (Vector3.Distance(MovementPosition, transform.position) < 4f)
            {
                ReplicatedChangeState(PiscusBehaviour.CircleTarget, CurrentTarget);
            }
        }
    }

    void Setup_Intro()
    {
        if (!_introSetup)
        {
            _introSetup = true;

            // The goal is 20 ahead and 25 to the right, clamped: at the origin facing +z with
            // right along +x, it is (25, 0, 20) before clamping.
            MovementPosition = transform.position + transform.forward * 20f + transform.right * 25f;
            MovementPosition = ClampToBounds(MovementPosition);

            CurrentSpeed = MaxSpeed;

            OnAwakened();
        }
    }

    protected override void Damage_Avoid()
    {
        return;
    }
    protected override void Attempt_Attacks()
    {
        if (CanAttack)
        {
            // CanAttack gates both branches, and the target's InWater flag picks either the base
            // water attack or the tentacle grab.
            if (CurrentTarget.Movement.InWater)
            {
                Attempt_Attack_Player_InWater();
            }
            else
            {
                Attempt_Tentacle_GrabAttack();
            }
        }
    }
    protected override bool IsAttackPositionValid_Player_InWater(Vector3 attackPosition)
    {
        if (attackPosition.y < transform.position.y - 1f)
        {
            return false;
        }
        return base.IsAttackPositionValid_Player_InWater(attackPosition);
    }
    void Attempt_Tentacle_GrabAttack()
    {
        if (CheckAttackTimer())
        {
            return;
        }

        // Distance is measured in the horizontal plane only, so a player 30 units away and 20
        // above counts as 30.
        Vector3 playerPosition2D = new Vector3(CurrentTarget.transform.position.x, 0f, CurrentTarget.transform.position.z);
        Vector3 position2D = new Vector3(transform.position.x, 0f, transform.position.z);
        float distToPlayer = UnityEngine.Vector3.Distance(playerPosition2D, position2D);

        if (distToPlayer > 40f)
        {
            return;
        }
        Vector3 playerDirection = CurrentTarget.transform.position - transform.position;
        // The grab happens only between 5 and 40 horizontal units.
        if (distToPlayer < 5f)
        {
            return;
        }
        // The player must be within 110 degrees of the squid's back direction, measured with the
        // full 3D offset; a player straight ahead is 180 degrees off and is skipped.
        if (UnityEngine.Vector3.Angle(-transform.forward, playerDirection) > 110f)
        {
            return;
        }
        if (transform.position.y < -5f)
        {
            return;
        }
        _tentacle.ReplicatedAttackTarget(CurrentTarget);
        // Halves LastAttack after each tentacle grab.
        LastAttack *= 0.5f;
    }
    /// <summary>
    /// Steers beneath a low platform the target stands on, then lets the tentacle strike if no
    /// terrain lies in between. The goal's y eases toward -0.65: with a 0.02 step, t = 0.16 takes
    /// -5 to about -4.30.
    /// </summary>
    void Attempt_Tentacle_RaftAttack()
    {
        if (CurrentTarget == null)
        {
            return;
        }
        var platform = CurrentTarget.Movement.ActivePlatform;
        if (platform == null)
        {
            return;
        }
        if (platform.transform.position.y > 5f)
        {
            return;
        }
        Vector3 targetPosition = transform.position + transform.forward * 20f;
        Vector2 positionToPlatform = ClampPositionToCircle(new Vector2(platform.transform.position.x, platform.transform.position.z), MaxCircleRadius, new Vector2(targetPosition.x, targetPosition.z));
        MovementPosition = new Vector3(positionToPlatform.x, UnityEngine.Mathf.Lerp(MovementPosition.y, -0.65f, 8f * FixedTime.TimeStep(this)), positionToPlatform.y);
        MovementPosition = ClampToBounds(MovementPosition);
        // Stops here while the squid is more than 5 units below the platform.
        if (transform.position.y < platform.position.y - 5f)
        {
            return;
        }
        Vector3 item = platform.transform.position - transform.position;
        // A terrain hit along the path to the platform blocks the strike.
        if (Physics.SphereCast(transform.position, AvoidanceRayWidth, item, out RaycastHit hitInfo, item.magnitude, 1 << Layers.TERRAIN, QueryTriggerInteraction.Ignore))
        {
            if (hitInfo.collider)
            {
                return;
            }
        }
        _tentacle.ReplicatedAttackTarget(CurrentTarget);
    }
    public void Reset()
    {
        if (CurrentState.Equals(PiscusBehaviour.AttackingPlayer))
        {
            ReplicatedFinishAttack(false, false);
        }
        _introSetup = false;
        transform.position = _goalStartPosition;
        transform.rotation = _goalStartRotation;
        CurrentTarget = null;
        ReplicatedChangeState(PiscusBehaviour.Idle, CurrentTarget, false);
        transform.DestroyProjectilesInChildren();
    }
    void ReplicatedIntroSetup()
    {
        // Only the server posts; the caller always runs Setup_Intro locally.
        if (Game.Mode.IsServer()) new ReplicateIntroSetup { Creature = this }.Post();
        Setup_Intro();
    }
    protected override void EventManager_PlayerDisconnected_Core(Renmelia.PlayerDisconnectedEvent disconnectedEvent)
    {
        if (disconnectedEvent.PlayerId != 1)
        {
            return;
        }
        if (CurrentAttackTarget != null && CurrentAttackTarget.GetPlayerId_Safe() == disconnectedEvent.PlayerId)
        {
            FinishAttack(true, false);
        }
        if (CurrentTarget != null && CurrentTarget.GetPlayerId_Safe() == disconnectedEvent.PlayerId)
        {
            var player = PlayerUtilities.GetPlayerFromId(0);
            CurrentTarget = player;
        }
    }
}

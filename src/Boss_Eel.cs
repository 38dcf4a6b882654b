/*
 * Runs a boss eel that waits at its spawn, wakes when a player comes within EngagePlayerDistance
 * or first strikes it, climbs toward the surface and then switches to circling the target. Setup
 * waits for level loading to finish before saving the start pose that Reset restores. The server
 * replicates the intro so peers flip the same intro flag.
 */
using Prinelix;
using Prinelix.Utilities;
using Renmelia;
using MEC;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Boss_Eel : Piscus_Creature
{
    /// <summary>
    /// Posted by the server when the intro starts; each peer casts the creature back to Boss_Eel
    /// and runs the intro locally.
    /// </summary>
    public class ReplicateIntroSetup : Renmelia.MultiplayerMessage
    {
        [Renmelia.Replicate]
        public Piscus_Creature Creature;

        public override void OnPeer() => ((Boss_Eel)Creature).IntroSetup();
    }

    bool _introSetup;
    /// <summary>
    /// Counts fixed-step time from entering Idle, so the 2-second climb delay is measured from
    /// entry, not from the intro.
    /// </summary>
    float _introSetupTimer;
    Vector3 _goalStartPosition;
    Quaternion _goalStartRotation;
    protected override void Start()
    {
        base.Start();
        Timing.RunCoroutine(Start_Sequence());
    }
    /// <summary>
    /// Each MEC yield of 0 waits one frame, so PostAssetLoad runs only once LevelLoader reports
    /// that loading has finished.
    /// </summary>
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
        var player = PlayerUtilities.FindClosestPlayer(transform.position, float.PositiveInfinity);
        CurrentTarget = player;
    }
    /// <summary>
    /// Before the intro, a hit deals no damage and only starts the intro; after it, damage goes to
    /// the base.
    /// </summary>
    public override void ApplyDamage(float damageTaken)
    {
        if (!_introSetup)
        {
            ReplicatedIntroSetup();
            return;
        }
        base.ApplyDamage(damageTaken);
    }
    protected IEnumerator Idle_EnterState()
    {
        _introSetup = false;
        _introSetupTimer = 0f;

        Animation.AnimatorController.SetFloat("Speed", 0f);

        // Facing straight up puts the forward goal 20 units above: from y = -30 it is y = -10
        // before clamping.
        transform.LookAt(transform.position + Vector3.up * 10f);
        MovementPosition = transform.position + transform.forward * 20f;
        MovementPosition = ClampToBounds(MovementPosition);
        yield break;
    }

    protected override bool IsAttackPositionValid_Player_InWater(Vector3 attackPosition)
    {
        // Rejects points more than 2 units below the eel: at eel y = -10, a point at y = -12.5
        // fails and one at -11 goes on to the base check.
        if (attackPosition.y < transform.position.y - 2f)
        {
            return false;
        }
        return base.IsAttackPositionValid_Player_InWater(attackPosition);
    }
    protected void Idle_FixedUpdate()
    {
        SEARCH_FOR_PLAYER();

        if (CurrentTarget == null)
        {
            ReplicatedChangeState(PiscusBehaviour.Explore, CurrentTarget, false);
            return;
        }

        float distToPlayer = UnityEngine.Vector3.Distance(CurrentTarget.transform.position, transform.position);
        if (!_introSetup && distToPlayer < EngagePlayerDistance)
        {
            ReplicatedIntroSetup();
        }

        _introSetupTimer += FixedTime.TimeStep(this);
        if (_introSetup && _introSetupTimer > 2f)
        {
            // Climbs at full speed toward a clamped point 20 units above; once above y = -5 the
            // eel begins circling the target.
            MovementPosition = transform.position + Vector3.up * 20f;
            MovementPosition = ClampToBounds(MovementPosition);

            CurrentSpeed = MaxSpeed;
            UPDATE_MOVEMENT();

            if (transform.position.y > -5f)
            {
                ReplicatedChangeState(PiscusBehaviour.CircleTarget, CurrentTarget);
            }
        }
    }
    protected IEnumerator Idle_ExitState()
    {
        transform.LookAt(transform.position + Vector3.up * 10f);
        MovementPosition = transform.position + transform.forward * 20f;
        MovementPosition = ClampToBounds(MovementPosition);
        yield break;
    }
    public void Reset()
    {
        // Ends an active attack first, then restores the pose saved in PostAssetLoad and re-enters
        // Idle with no target.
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
    void IntroSetup()
    {
        _introSetup = true;
        Animation.AnimatorController.SetTrigger("Attack");
        OnAwakened();
    }
    void ReplicatedIntroSetup()
    {
        if (Game.Mode.IsServer()) new ReplicateIntroSetup { Creature = this }.Post();
        IntroSetup();
    }
    protected override void EventManager_PlayerDisconnected_Core(Renmelia.PlayerDisconnectedEvent disconnectedEvent)
    {
        // Only player id 1 leaving matters: that player's attack ends and targeting falls back to
        // player id 0.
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

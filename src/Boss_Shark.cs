/*
 * Runs a boss shark that bleeds in place while idle and wakes when a player comes within
 * EngagePlayerDistance or on its first hit. Once awake it dives forward and down, then switches to
 * circling when deep enough. Setup waits for level loading to finish and saves the start pose for
 * Reset, and the server replicates the intro to peers.
 */
using Prinelix;
using Prinelix.Utilities;
using Renmelia;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MEC;
using Prinelix.Events;

public class Boss_Shark : Piscus_Creature
{
    /// <summary>
    /// Server-posted intro message; peers cast the creature to Boss_Shark and run the intro
    /// locally.
    /// </summary>
    public class ReplicateIntroSetup : Renmelia.MultiplayerMessage
    {
        [Renmelia.Replicate]
        public Piscus_Creature Creature;

        public override void OnPeer() => ((Boss_Shark)Creature).IntroSetup();
    }

    bool _introSetup;
    [SerializeField]
    ParticleSystem _IntroBloodParticle;
    Vector3 _goalStartPosition;
    Quaternion _goalStartRotation;
    protected override void Start()
    {
        base.Start();
        Timing.RunCoroutine(Start_Sequence());
    }
    /// <summary>
    /// Yields one frame at a time while the level loads, then records the pose and difficulty.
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
        var player = PlayerUtilities.FindClosestPlayer(transform.position, Mathf.Infinity);
        CurrentTarget = player;
    }
    public override void ApplyDamage(float damageTaken)
    {
        // Unlike the eel, damage always applies; the first hit also wakes the shark.
        base.ApplyDamage(damageTaken);
        if (!_introSetup)
        {
            ReplicatedIntroSetup();
            return;
        }
    }
    protected IEnumerator Idle_EnterState()
    {
        _introSetup = false;

        CurrentSpeed = 0f;

        Animation.AnimatorController.SetFloat("Speed", 0f);

        if (_IntroBloodParticle != null)
        {
            _IntroBloodParticle.Play();
        }

        yield break;
    }
    protected void Idle_FixedUpdate()
    {
        SEARCH_FOR_PLAYER();

        if (CurrentTarget == null)
        {
            // Sets Explore by direct assignment rather than through the ReplicatedChangeState call
            // used for the circle transition.
            CurrentState = PiscusBehaviour.Explore;
            return;
        }

        float distToPlayer = UnityEngine.Vector3.Distance(CurrentTarget.transform.position, transform.position);
        if (!_introSetup && distToPlayer < EngagePlayerDistance)
        {
            ReplicatedIntroSetup();
        }

        if (_introSetup)
        {
            // The dive goal is 20 units ahead and 10 down, clamped, and is taken at MinSpeed. From
            // y = 0 facing +z, the goal is (x, -10, z + 20), and once below y = -2 the shark
            // starts circling.
            MovementPosition = transform.position + transform.forward * 20f + Vector3.down * 10f;
            MovementPosition = ClampToBounds(MovementPosition);

            CurrentSpeed = MinSpeed;
            UPDATE_MOVEMENT();

            if (transform.position.y < -2f)
            {
                ReplicatedChangeState(PiscusBehaviour.CircleTarget, CurrentTarget);
            }
        }
    }

    protected override bool IsAttackPositionValid_Player_InWater(Vector3 attackPosition)
    {
        // Rejects points more than 1 unit below the shark; for example, y = -6.5 fails when the
        // shark is at -5.
        if (attackPosition.y < transform.position.y - 1f)
        {
            return false;
        }
        return base.IsAttackPositionValid_Player_InWater(attackPosition);
    }

    public void Reset()
    {
        // Ends any active attack, restores the saved start pose, clears the target and returns to
        // Idle, which plays the blood effect again.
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
        OnAwakened();
        if (_IntroBloodParticle != null)
        {
            _IntroBloodParticle.Stop();
        }
    }
    void ReplicatedIntroSetup()
    {
        // Only the server posts to peers; the caller always runs the intro locally as well.
        if (Game.Mode.IsServer()) new ReplicateIntroSetup { Creature = this }.Post();
        IntroSetup();
    }
    protected override void EventManager_PlayerDisconnected_Core(Renmelia.PlayerDisconnectedEvent disconnectedEvent)
    {
        // Reacts only when player id 1 leaves: it ends that player's attack and retargets to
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

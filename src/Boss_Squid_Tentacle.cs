/*
 * Drives the squid's tentacle strike. The tentacle is visible only while attacking and reaches
 * toward a fixed target point. When it touches the nearest player it plays a grab and reverses the
 * reach to pull back. The player's owner then grabs or pushes and damages that player, and both
 * the attack start and the hit are replicated through messages routed via the squid back to this
 * tentacle.
 */
using Prinelix;
using Prinelix.Utilities;
using Renmelia;
using UnityEngine;
using UnityEngine.Events;

public class Boss_Squid_Tentacle : MonoBehaviour
{
    public class ReplicateAttackTarget : Renmelia.MultiplayerMessage
    {
        [Renmelia.Replicate]
        public Piscus_Creature Creature;
        [Renmelia.Replicate]
        public IPlayer Player;

        public override void OnPeer() => ((Boss_Squid)Creature).Tentacle.AttackTarget(Player);
    }

    public class ReplicatePushAndDamagePlayer : Renmelia.MultiplayerMessage
    {
        [Renmelia.Replicate]
        public Piscus_Creature Creature;
        [Renmelia.Replicate]
        public IPlayer Player;
        [Renmelia.Replicate]
        public Vector3 Direction;
        [Renmelia.Replicate]
        public float Damage;

        public override void OnPeer() => ((Boss_Squid)Creature).Tentacle.PushAndDamagePlayer(Player, Direction, Damage);
    }

    [SerializeField]
    Boss_Squid _bossSquid;
    [SerializeField]
    Transform _Grab;
    [SerializeField]
    SkinnedMeshRenderer _renderer;

    private float _grabSpeed = 0.75f;

    Animation _animation;
    Vector3 _grabTargetPosition;
    float _reachDist;
    bool _targetGrabbed;
    bool _tentacleAttacking;

    AnimationState _animReach;
    AnimationState _animMiss;
    AnimationState _animGrab;
    /// <summary>
    /// Caches the three clips; all loop except Grab, which plays once on layer 2, above the default
    /// layer of the others.
    /// </summary>
    void Start()
    {
        _animation = GetComponent<Animation>();
        _animReach = _animation["Reach_1"];
        _animMiss = _animation["Miss"];
        _animGrab = _animation["Grab"];

        _animation.wrapMode = WrapMode.Loop;
        _animGrab.wrapMode = WrapMode.Once;
        _animGrab.layer = 2;
    }
    IPlayer FindClosestPlayer(Vector3 position)
    {
        float sqDist;
        var foundPlayer = PlayerUtilities.FindClosestPlayer(position, out sqDist, Mathf.Infinity);
        if (foundPlayer != null && !foundPlayer.IsNullOrDestroyed())
        {
            return foundPlayer;
        }
        return null;
    }
    void Update()
    {
        // Renderer visibility follows the attacking flag and is set only when the two differ.
        if (_renderer.enabled != _tentacleAttacking)
        {
            _renderer.enabled = _tentacleAttacking;
        }

        if (!_tentacleAttacking)
        {
            return;
        }
        transform.LookAt(_grabTargetPosition);
        var player = FindClosestPlayer(_Grab.position);
        if (player == null)
        {
            return;
        }
        // A player within 1 unit of the grab point is hit once per reach, and the reach time is
        // kept so the retraction starts from there.
        if (Vector3.Distance(_Grab.position, player.transform.position) < 1f && !_targetGrabbed)
        {
            _targetGrabbed = true;
            _reachDist = _animReach.time;
            HitTarget(player);
        }
        // Elapsed reach time is length times normalizedTime: for a 2-second clip at normalizedTime
        // 1 it is 2, so a reach that runs to its end plays Miss.
        float time = _animReach.length * _animReach.normalizedTime;
        if (time >= _animReach.length)
        {
            MissTarget();
            return;
        }
        // A reversed reach that has rewound to 0 ends the attack.
        if (_animReach.speed < 0f && time <= 0f)
        {
            _tentacleAttacking = false;
            return;
        }
        // A finished Miss also ends the attack.
        float missTime = _animMiss.length * _animMiss.normalizedTime;
        if (missTime >= _animMiss.length)
        {
            _tentacleAttacking = false;
            return;
        }
    }
    public void TakeDamage()
    {
        if (_tentacleAttacking)
        {
            var player = FindClosestPlayer(_Grab.position);
            if (player == null)
            {
                _animation.Stop();
                return;
            }
            // When the squid is hit while a player is within 12 units of the grab point, the
            // tentacle plays Grab and rewinds the reach from its current time at grab speed, the
            // same as on a hit.
            if (Vector3.Distance(_Grab.position, player.transform.position) < 12f)
            {
                _reachDist = _animReach.time;
                _animation.Stop();
                _animation.CrossFade("Grab", 0.03f);
                _animReach.time = _reachDist;
                _animReach.speed = -_grabSpeed;
                _animation.Play("Reach_1");
            }
        }
    }
    public void AttackTarget(IPlayer player)
    {
        _tentacleAttacking = true;
        ReachForTarget(player);
    }
    /// <summary>
    /// Resets the grab state and restarts the reach from 0 at forward grab speed, aimed at the
    /// player's position at this moment.
    /// </summary>
    void ReachForTarget(IPlayer player)
    {
        _targetGrabbed = false;
        _grabTargetPosition = player.transform.position;
        _animation.Stop();
        _animGrab.time = 0f;
        _animReach.time = 0f;
        _animReach.speed = _grabSpeed;
        _animation.Play("Reach_1");
        Attacked?.Invoke();
    }
    void HitTarget(IPlayer player)
    {
        _animation.Stop();
        _animation.CrossFade("Grab", 0.03f);
        _animReach.time = _reachDist;
        _animReach.speed = -_grabSpeed;
        _animation.Play("Reach_1");
        // Only the machine that owns the player picks the outcome: three hits in four grab and the
        // rest push, and each deals 25 damage.
        if (player.IsOwner)
        {
            if (UnityEngine.Random.value < 0.75f)
            {
                Grab_Player(player);
            }
            else
            {
                Push_Player(player);
            }
        }
    }
    void MissTarget()
    {
        _animation.Play("Miss");
    }

    public UnityEvent Attacked;
    public UnityEvent AttackedGrabbed;
    public UnityEvent AttackedPushed;

    void Grab_Player(IPlayer player)
    {
        AttackedGrabbed?.Invoke();
        // The grab direction is horizontal, from the player toward the tentacle, pulling the
        // player in; a push goes from the tentacle to the player in 3D.
        Vector3 tentacle = new Vector3(transform.position.x, player.transform.position.y, transform.position.z);
        Vector3 target = player.transform.position;
        Vector3 dir = tentacle - target;
        ReplicatedPushAndDamagePlayer(player, dir, 25f);
    }
    void Push_Player(IPlayer player)
    {
        AttackedPushed?.Invoke();
        Vector3 tentacle = transform.position;
        Vector3 target = player.transform.position;
        Vector3 dir = target - tentacle;
        ReplicatedPushAndDamagePlayer(player, dir, 25f);
    }

    void PushAndDamagePlayer(IPlayer player, Vector3 direction, float damage)
    {
        // Passes the direction with 3 to AddVelocity, then applies damage from the tentacle's
        // position.
        player.Movement.AddVelocity(direction, 3f);
        player.Statistics.ApplyDamage(damage, base.transform.position, "Tentacle");
    }
    public void ReplicatedAttackTarget(IPlayer player)
    {
        // Only the master posts the attack, while the server posts hits; both always run locally
        // after posting.
        if (Game.Mode.IsMaster()) new ReplicateAttackTarget
        {
            Creature = _bossSquid.GetComponent<Piscus_Creature>(),
            Player = player
        }.Post();
        AttackTarget(player);
    }
    void ReplicatedPushAndDamagePlayer(IPlayer player, Vector3 direction, float damage)
    {
        if (Game.Mode.IsServer()) new ReplicatePushAndDamagePlayer
        {
            Creature = _bossSquid.GetComponent<Piscus_Creature>(),
            Player = player,
            Direction = direction,
            Damage = damage
        }.Post();
        PushAndDamagePlayer(player, direction, damage);
    }
}

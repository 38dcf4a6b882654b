/*
 * Runs a player-held fishing rod. It takes a bobber from the holder's storage, casts it as a
 * physics body, then on every physics step simulates reeling, hooking a fish and line tension
 * until the bobber is collected, the fish escapes or the line snaps. Only the owning player
 * decides outcomes. Each outcome goes through a Replicated* method that posts a multiplayer
 * message in multiplayer modes and then runs the same local method, and peers replay it through
 * the nested message classes. FixedUpdate returns early until the rod is held and a bobber is out,
 * then hands input to the rod and calls DoReel. ResetBobber is the shared teardown, and Reload
 * refills the bobber proxy from storage afterwards.
 */
using System;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Events;
using Prinelix.Obfuscated.Users;
using Prinelix.Rendering;
using RootMotion.FinalIK;
using UnityEngine;
using Prinelix.Utilities;
using static Prinelix.PlayerSkills;
using Skills = Prinelix.PlayerSkills.Skills;

/// <summary>
/// Holds all cast and fight state in instance fields. The nested messages call the private local
/// methods directly, so a peer replaying an outcome never posts it again.
/// </summary>
public class Interacting_FISHINGROD : ConstructionObject, IChargeable, IUseable, IAnimatablePrimary, IBase, IHasCraftingType, IReloadable, IAnimatableSecondary, IGameInputHandler
{
    /// <summary>
    /// Sent when the owner hooks a fish. It carries the fish prefab id narrowed to a short, and
    /// peers look that id up with GetFishPrefab.
    /// </summary>
    public class ReplicateCatchFish : Renmelia.MultiplayerMessage
    {
        [Renmelia.Replicate]
        public Interacting_FISHINGROD FishingRod;
        [Renmelia.Replicate]
        public short FishPrefabId;
        public override void OnPeer()
        {
            // GetFishPrefab returns null when no spawner or no matching prefab is found; CatchFish
            // then returns at once, so that peer simply hooks nothing.
            FishingRod.CatchFish(GetFishPrefab((uint)FishPrefabId));
        }
    }

    public class ReplicateFishEscape : Renmelia.MultiplayerMessage
    {
        [Renmelia.Replicate]
        public Interacting_FISHINGROD FishingRod;
        public override void OnPeer()
        {
            FishingRod.FishEscape();
        }
    }

    /// <summary>
    /// Snap replay. The owning side already ran LineSnap inside ReplicatedLineSnap before posting.
    /// </summary>
    public class ReplicateLineSnap : Renmelia.MultiplayerMessage
    {
        [Renmelia.Replicate]
        public Interacting_FISHINGROD FishingRod;
        public override void OnPeer()
        {
            // Skips the instance whose owner is local, so the snap is not applied twice there.
            if (!FishingRod.Owner.IsOwner)
            {
                FishingRod.LineSnap();
            }
        }
    }

    public class ReplicateCollectBobber : Renmelia.MultiplayerMessage
    {
        [Renmelia.Replicate]
        public Interacting_FISHINGROD FishingRod;
        public override void OnPeer()
        {
            FishingRod.CollectBobber();
        }
    }

    [SerializeField] private bool _canUseSecondary;
    public bool CanUseSecondary { get { return _canUseSecondary; } set { _canUseSecondary = value; } }

    /// <summary>
    /// True while the bobber proxy on the rod is shown ready to cast. Casting, dropping the rod and
    /// every Reload that finds no bobber clear it.
    /// </summary>
    private bool _reloaded;
    public bool Reloaded { get { return _reloaded; } }
    [Header("SECONDARY ANIMATIONS")]
    [SerializeField] private AnimationType _secondaryIdle;
    public AnimationType SecondaryIdle { get { return _secondaryIdle; } }
    [SerializeField] private AnimationType _secondary;
    public AnimationType Secondary { get { return _secondary; } }
    [SerializeField] private AnimationType _reloadAnimation;
    public AnimationType ReloadAnimation { get { return _reloadAnimation; } }
    /// <summary>
    /// Impulse size used in UseSecondary along the aim direction.
    /// </summary>
    [SerializeField] private float _bobberCastSpeed = 1.5f;
    [SerializeField] private RenderableProxy _bobberProxy;
    [SerializeField] private RenderableProxy _fishProxyPrefab;
    /// <summary>
    /// Casting stops at this distance. Past 1.5 times it the bobber counts as stuck, and past it
    /// while reeling out the tension rises instead of falling.
    /// </summary>
    [SerializeField] private float MaxLineLength = 15f;

    public event System.Action LineSnapped = null;
    public event System.Action FishCaught = null;
    public event System.Action FishEscaped = null;
    public event System.Action BobberReset = null;

    /// <summary>
    /// Set to the fish's Strength on hook and drained at 0.1 per second while reeling against a
    /// pulling fish. DoReel clamps it to 0..Strength, and once it reaches 0 the fish never starts
    /// pulling again.
    /// </summary>
    private float _fishEndurance = 1f;
    [SerializeField] private CCDIK _fishingRodIK;
    [SerializeField] private Transform _fishingRodIKTarget;
    [SerializeField] private VerletLine _fishingLine;
    private Prinelix.Crafting.Interacting_FISHING_BOBBER _activeBobber;
    public Prinelix.Crafting.Interacting_FISHING_BOBBER ActiveBobber { get { return _activeBobber; } }
    private RenderableProxy _fishProxy;
    private float _fishResistTimer;
    private float _fishRecoverTimer;
    [SerializeField] private Transform _fishingReel;
    [SerializeField] private Transform _fishingReelRope;
    private float _castingTimer;
    private float _bobberStuckTimer;
    /// <summary>
    /// Starts at 10, so the first ZigZagWaypoint call picks a side at once whenever DodgeRate is
    /// below 10. It is not reset between fish.
    /// </summary>
    private float _fishAvoidTimer = 10f;
    /// <summary>
    /// Seconds spent with the bobber out and no fish. Hooking is allowed only once this exceeds 5,
    /// and CatchFish sets it back to 0.
    /// </summary>
    private float _lastCaughtTimer;
    private bool _isHolding;
    /// <summary>
    /// Smoothed value written to the animator's "FishingTension" parameter; it follows line tension
    /// during a fight.
    /// </summary>
    private float _animLerp;
    private Vector3 _previousBobberPos;
    private Vector3 _fishRandomDir;
    private Vector3 _springPos;
    [SerializeField] private GameObject _fishParticle;
    /// <summary>
    /// Non-null exactly while a fish is hooked; HasFish and every fight branch test it.
    /// </summary>
    private IFishable _currentFishable;
    private bool _casting;
    private bool _reelingIn;
    private bool _reelingOut;
    /// <summary>
    /// Kept in 0..1 and reset to 0.5. Reaching 1 ends the fight in DoReel.
    /// </summary>
    private float _lineTension;
    private float _bobberMovingSpeed;
    private bool _fishPulling;

    [SerializeField, HideInInspector] private BaseActionUnityEvent _charged;
    public BaseActionUnityEvent Charged { get { return _charged; } }
    [SerializeField, HideInInspector] private BaseActionUnityEvent _usedSecondary;
    public BaseActionUnityEvent UsedSecondary { get { return _usedSecondary; } }

    public bool Casting { get { return _casting; } }
    public bool ReelingIn { get { return _reelingIn; } }
    public bool ReelingOut { get { return _reelingOut; } }
    public float LineTension { get { return _lineTension; } }
    public float BobberMovingSpeed { get { return _bobberMovingSpeed; } }
    public bool FishPulling { get { return _fishPulling; } }
    public bool HasFish { get { return _currentFishable != null; } }

    GameObject IBase.gameObject { get { return base.gameObject; } }

    /// <summary>
    /// The fish proxy trails half a unit below the bobber.
    /// </summary>
    private static readonly Vector3 FISH_PROXY_BOBBER_Y_OFFSET = Vector3.down * 0.5f;

    /// <summary>
    /// Drops all subscribers before base teardown so the events keep no listeners alive after
    /// destruction.
    /// </summary>
    public override void OnDestroy()
    {
        LineSnapped = null;
        FishCaught = null;
        FishEscaped = null;
        BobberReset = null;
        base.OnDestroy();
    }

    /// <summary>
    /// Empty: the rod is set as the input controller's current handler only to claim input, while
    /// DoReel reads the use button directly from Owner.Input.
    /// </summary>
    void IGameInputHandler.Initialize(IGameInputController controller)
    {
    }

    void IGameInputHandler.CheckInput()
    {
    }

    /// <summary>
    /// The IK target is assigned before base.Hold. On release the bobber is detached and the rod's
    /// IK, line, proxy and particle are hidden, so a new Reload is needed before the next cast.
    /// </summary>
    public override void Hold(bool holding)
    {
        if (holding)
        {
            _fishingRodIK.solver.target = _fishingRodIKTarget;
        }
        base.Hold(holding);

        _isHolding = holding;

        if (!_isHolding)
        {
            ResetBobber();
            _fishingRodIK.gameObject.SetActive(false);
            _fishingLine.gameObject.SetActive(false);
            _bobberProxy.gameObject.SetActive(false);
            _fishParticle.gameObject.SetActive(false);
            _reloaded = false;
        };
    }

    /// <summary>
    /// Runs the rod each physics step, and only for a held rod with an owner once no level is
    /// loading.
    /// </summary>
    private void FixedUpdate()
    {
        if(LevelLoader.IsLoading())
        {
            return;
        }

        if(Owner == null)
        {
            return;
        }

        // Defaults the animator value to -1 each step; DoReel overwrites it only when it gets past
        // its casting, snap and collect exits.
        Owner.Character.SetFloat("FishingTension", -1);
        // The particle is visible only while a fish proxy exists.
        _fishParticle.gameObject.SetActive(_fishProxy != null);

        if (!_isHolding)
        {
            return;
        }

        // With no bobber out, the rod tip springs toward a point 1.5 units along the rod's up
        // axis, and the line is hidden.
        if (_activeBobber == null)
        {
            Vector3 newPos = transform.position + transform.up * 1.5f;
            // Spring at time 0.1 gives about 0.313, so each step closes roughly 31% of the
            // remaining gap, giving a soft follow.
            _springPos = SpringVector(_springPos, newPos, 0.1f);

            if (!_fishingRodIK.gameObject.activeSelf)
            {
                _fishingRodIK.gameObject.SetActive(true);
            }

            _fishingRodIKTarget.transform.position = _springPos;
            _fishingRodIK.solver.IKPositionWeight = 0.2f;

            if (_fishingLine.gameObject.activeSelf)
            {
                _fishingLine.gameObject.SetActive(false);
            }

            return;
        }

        // The owner re-claims input every step while a bobber is out; ResetBobber releases it.
        if (Owner.IsOwner &&
            _activeBobber != null)
        {
            Owner.GameInput.CurrentHandler = this;
        }

        // A fish can bite only after more than 5 seconds without one, when nothing is hooked, the
        // cast has ended, the owner is not in water and the bobber is more than 5 units away. Only
        // the owner asks the fishing manager, and only a FishBase result is hooked.
        if (_lastCaughtTimer > 5f)
        {
            if (_currentFishable == null && !_casting && !Owner.Movement.InWater)
            {
                if((_activeBobber.transform.position - Owner.transform.position).sqrMagnitude > PrinelixMath.Sqr(5f))
                {
                    if (Owner.IsOwner)
                    {
                        var fish = FishingManager.Instance?.GetInterestedFishableAt(_activeBobber.transform.position);
                        if(fish is FishBase fishBase) ReplicatedCatchFish(fishBase);
                    }
                }
            }
        }
        else if (_currentFishable == null)
        {
            _lastCaughtTimer = _lastCaughtTimer + Time.deltaTime;
        }

        if (_fishingLine.gameObject.activeSelf)
        {
            _fishingLine.gameObject.SetActive(false);
        }
        if (!_fishingLine.gameObject.activeSelf)
        {
            _fishingLine.gameObject.SetActive(true);
        }

        DoReel();
    }

    /// <summary>
    /// Posts the hook to peers in multiplayer modes, then hooks locally.
    /// </summary>
    private void ReplicatedCatchFish(FishBase fish)
    {
        if (Renmelia.MPExtensions.IsMultiplayer(Prinelix.Game.Mode))
        {
            new ReplicateCatchFish
            {
                FishingRod = this,
                FishPrefabId = (short)fish.FishingData.FishPrefab.PrefabId
            }.Post();
        }

        CatchFish(fish);
    }

    /// <summary>
    /// Starts a fight and sets tension to 0.5. The recover timer is preloaded with RecoverTime, so
    /// the first resting step in DoReel exceeds it and the fish starts pulling at once if it has
    /// endurance.
    /// </summary>
    private void CatchFish(FishBase fish)
    {
        if(fish == null)
        {
            return;
        };

        IFishable iFish = fish;
        IFishRenderer iFishRenderer = fish;
        
        _currentFishable = iFish;
        _currentFishable.Hook(true);
        // The proxy copies the wild fish's mesh and pose so the hooked fish appears where it was.
        _fishProxy = CreateFishProxy(iFishRenderer.FishTemplate.Renderable);
        _fishProxy.transform.position = iFishRenderer.FishRenderer.transform.position;
        _fishProxy.transform.rotation = iFishRenderer.FishRenderer.transform.rotation;
        _lineTension = 0.5f;
        _lastCaughtTimer = 0f;
        _fishRecoverTimer = _currentFishable.FishingData.RecoverTime;
        _fishEndurance = _currentFishable.FishingData.Strength;
        // A downward velocity change of 5 makes the bobber dip visibly on the bite.
        _activeBobber?.rigidbody.AddForce(new Vector3(0, -5, 0), ForceMode.VelocityChange);

        FishCaught?.Invoke();
    }

    /// <summary>
    /// Scans every cell setting of the scene's fish spawner for a prefab whose fishing prefab id
    /// matches. It returns null when the spawner is missing or nothing matches.
    /// </summary>
    private static FishBase GetFishPrefab(uint prefabID)
    {
        var fishSpawner = FindObjectOfType<PlayerDetailSpawnerManager>().Fish_Spawner as FishSpawner;

        if (fishSpawner == null)
        {
            Debug.LogError("Interacting_FISHINGROD :: Load : Error Finding FishSpawners");
            return null;
        }

        foreach (var cellObj in fishSpawner.CellObjectsSettings)
        {
            var fish = cellObj.Prefab.FishingData.FishPrefab;

            if (fish != null)
            {
                if (fish.PrefabId == prefabID)
                {
                    return cellObj.Prefab;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Instantiates a fresh proxy and shares the template's mesh and material by reference.
    /// </summary>
    private RenderableProxy CreateFishProxy(Renderable template)
    {
        RenderableProxy fishProxy = Instantiate(_fishProxyPrefab);
        fishProxy.MeshFilter.sharedMesh = template.Mesh;
        fishProxy.Renderer.sharedMaterial = template.Material;
        return fishProxy;
    }

    /// <summary>
    /// Per-step reel simulation, run only while a bobber is out. Distances are measured from the
    /// line start dropped to the owner's height.
    /// </summary>
    private void DoReel()
    {
        Vector3 ropeStartPos = new Vector3(_fishingLine.CableStart.position.x, Owner.transform.position.y, _fishingLine.CableStart.position.z);
        float distanceFromPlayer = (_activeBobber.transform.position - ropeStartPos).magnitude;
        float reelRate = 10f;

        // Speed in units per second from the bobber's travel since the previous step.
        _bobberMovingSpeed = (_activeBobber.transform.position - _previousBobberPos).magnitude / Time.deltaTime;
        _previousBobberPos = _activeBobber.transform.position;

        // Division binds first: at 7.5 units with a 15 unit line the scale is 1 - 0.5 * 0.9 =
        // 0.55, and at full length it is 0.1.
        float ropeScale = Mathf.Clamp01(1f - distanceFromPlayer / MaxLineLength * 0.9f);
        _fishingReelRope.localScale = new Vector3(ropeScale, 1, 1);
        Vector3 dir = new Vector3(_activeBobber.transform.position.x, _activeBobber.transform.position.y, _activeBobber.transform.position.z) - Owner.PlayerCamera.transform.position;
        dir.Normalize();

        // The view is clamped toward the bobber only once it is more than 0.5 units from the
        // owner.
        if ((_activeBobber.transform.position - Owner.transform.position).sqrMagnitude > PrinelixMath.Sqr(0.5f))
        {
            Owner.PlayerCamera.MouseLook.ClampViewToPosUpdate(dir);
        }

        // Casting phase: the line pays out to the bobber's distance. Casting ends at full length
        // (the bobber is stopped dead), when the bobber slows below 3 units per second, or after 5
        // seconds. It returns before input is read, so nothing can be reeled mid-cast.
        if (_casting)
        {
            // -3600 degrees per second spins the reel ten turns a second while the line runs out.
            _fishingReel.transform.Rotate(Time.deltaTime * -3600, 0, 0);
            _fishingLine.CableEnd = _activeBobber.transform;
            _fishingRodIK.solver.IKPositionWeight = 0;
            _fishingLine.CableLength = distanceFromPlayer;

            if (distanceFromPlayer >= MaxLineLength)
            {
                _fishingLine.CableLength = 1;
                _activeBobber.rigidbody.velocity = Vector3.zero;
                _casting = false;
            }

            if(_bobberMovingSpeed < 3f)
            {
                _casting = false;
            }

            _castingTimer = _castingTimer + Time.deltaTime;
            if (_castingTimer > 5f)
            {
                _castingTimer = 0f;
                _casting = false;
            }

            return;
        }

        // The owner reads the use button and publishes it; other instances use the replicated
        // reeling flag.
        _reelingIn = Owner.IsOwner ? Owner.Input.GetButton(RewiredAction.Use_Item) : Owner.MultiplayerState.ReelingIn;

        if (Owner.IsOwner)
        {
            Owner.MultiplayerState.ReelingIn = _reelingIn;
        }

        // Cleared every step and set again only inside the fish fight branches.
        _reelingOut = false;

        // Counts as stuck when the bobber is past 1.5 times the line length (22.5 with 15), or
        // when reeling in with no fish pulling while it moves under 0.2 units per second.
        if (distanceFromPlayer > MaxLineLength * 1.5f || (!_fishPulling && _reelingIn && _bobberMovingSpeed < 0.2f))
        {
            _bobberStuckTimer = _bobberStuckTimer + Time.deltaTime;
        }
        else
        {
            _bobberStuckTimer = 0f;
        }

        // After 2 stuck seconds, tension climbs 10 per second, so from 0.5 it hits 1 in about 0.05
        // s and the owner snaps the line. Every instance stops the step there.
        if (_bobberStuckTimer > 2f)//breakathreshould
        {
            _lineTension = _lineTension + 10f * Time.deltaTime;
            if (_lineTension >= 1f)
            {
                if(Owner.IsOwner)
                {
                    ReplicatedLineSnap();
                }
                return;
            }
        }

        // The owner collects the bobber when reeling it within 2 units horizontally, or under 1
        // unit from the line start.
        if (Owner.IsOwner &&
            _reelingIn &&
           !_casting)
        {
            if (_activeBobber.transform.position.SqrDistanceOnAxis(Owner.transform.position, Vector3Tools.xz) < PrinelixMath.Sqr(2f)
                || distanceFromPlayer < 1f)
            {
                ReplicatedCollectBobber();
                return;
            }
        }

        // An owner standing in water loses the fish. FishEscape keeps the bobber attached, so the
        // following collect can still put it back in storage.
        if (Owner.IsOwner && Owner.Movement.InWater)
        {
            ReplicatedFishEscape();
            ReplicatedCollectBobber();
            return;
        }

        // Uses the previous step's smoothed value; it is updated below.
        Owner.Character.SetFloat("FishingTension", _animLerp);

        // No fish: reeling pulls the bobber toward the line start with an acceleration of 10, and
        // the rod relaxes slowly.
        if (_currentFishable == null)
        {
            
            _animLerp = Mathf.Lerp(_animLerp, _reelingIn ? 0.5f : 0f, Time.deltaTime);
            _fishingRodIKTarget.transform.position = Vector3.Lerp(_fishingRodIKTarget.transform.position, _activeBobber.transform.position, Time.deltaTime * 10f);
            if (_reelingIn)
            {
                Vector3 dirIn = (ropeStartPos - _activeBobber.transform.position).normalized;
                _activeBobber.rigidbody.AddForce(dirIn * reelRate, ForceMode.Acceleration);
                
                _fishingRodIK.solver.IKPositionWeight = Mathf.Lerp(_fishingRodIK.solver.IKPositionWeight, 0.02f, Time.deltaTime);
                _fishingLine.CableLength = distanceFromPlayer - 1f;
            }
            else
            {
                _fishingRodIK.solver.IKPositionWeight = Mathf.Lerp(_fishingRodIK.solver.IKPositionWeight, 0.001f, Time.deltaTime * 2f);
            }
        }
        else
        {
            _fishingLine.CableLength = 1;
            _fishingRodIK.solver.IKPositionWeight = Mathf.Lerp(_fishingRodIK.solver.IKPositionWeight, 0.02f + 0.2f * _lineTension, Time.deltaTime);
            _fishingRodIKTarget.transform.position = Vector3.Lerp(_fishingRodIKTarget.transform.position, _activeBobber.transform.position + (_reelingIn ? (UnityEngine.Random.insideUnitSphere * (_lineTension * 1)) : Vector3.zero), Time.deltaTime * 10);
            _animLerp = Mathf.Lerp(_animLerp, _lineTension, Time.deltaTime);

            // Tension change per second used by every fight branch below.
            float tensionRate = 0.3f;

            // Pulling phase ends after ResistTime or when endurance is gone. Reeling against it
            // drains endurance and raises tension 0.3 per second, so steady reeling from 0.5
            // reaches 1 in about 1.7 seconds. Not reeling lets line out instead.
            if (_fishPulling)
            {
                _fishResistTimer = _fishResistTimer + Time.deltaTime;
                if (_fishEndurance <= 0f || _fishResistTimer > _currentFishable.FishingData.ResistTime)
                {
                    _fishResistTimer = 0f;
                    _fishPulling = false;
                }

                if (_reelingIn)
                {
                    _fishEndurance = _fishEndurance - Time.deltaTime * 0.1f;
                    _lineTension = _lineTension + Time.deltaTime * tensionRate;
                }
                else
                {

                    _reelingOut = true;
                }

            }
            else if (!_fishPulling)
            {
                _fishRecoverTimer = _fishRecoverTimer + Time.deltaTime;
                if (_fishEndurance > 0 && _fishRecoverTimer > _currentFishable.FishingData.RecoverTime)
                {
                    _fishRecoverTimer = 0f;
                    _fishPulling = true;
                }

                if (_reelingIn)
                {
                    Vector3 dirIn = (ropeStartPos - _activeBobber.transform.position).normalized;
                    _activeBobber.rigidbody.AddForce(dirIn * reelRate, ForceMode.Acceleration);
                   
                }
                else
                {
                    _reelingOut = true;
                }

            }

            // Letting line out lets the fish run sideways and away along the owner's facing, at
            // full force while pulling and 0.3 of it while resting. Tension drops 0.3 per second,
            // but beyond the line length it nets +0.3 per second.
            if (_reelingOut)
            {
                float amount = 0.3f;

                if (_fishPulling)
                {
                    amount = 1f;

                    // Only a pulling fish changes its sideways direction.
                    ZigZagWaypoint(_currentFishable.FishingData.DodgeRate);
                }

                _activeBobber.rigidbody.AddForce(amount * _currentFishable.FishingData.DodgeSpeed * _fishRandomDir, ForceMode.Acceleration);
                _activeBobber.rigidbody.AddForce(amount * _currentFishable.FishingData.Strength * Owner.transform.forward, ForceMode.Acceleration);
                _lineTension = _lineTension - Time.deltaTime * tensionRate;

                if (distanceFromPlayer > MaxLineLength)
                {
                    _lineTension = _lineTension + Time.deltaTime * (tensionRate * 2f);
                }
            }

            // Keeps endurance between 0 and the fish's Strength.
            _fishEndurance = Mathf.Clamp(_fishEndurance, 0, _currentFishable.FishingData.Strength);

            // The fish proxy eases toward a point just below the bobber and turns to face the
            // bobber's horizontal motion.
            if (_fishProxy != null)
            {
                Vector3 proxyDir = _activeBobber.rigidbody.velocity;
                proxyDir.y = 0;
                proxyDir.Normalize();

                Vector3 desiredPos = _activeBobber.transform.position + FISH_PROXY_BOBBER_Y_OFFSET;
                Vector3 desiredDir = proxyDir;

                _fishProxy.transform.position = Vector3.Lerp(_fishProxy.transform.position, desiredPos, Time.deltaTime * 7);
                _fishProxy.transform.rotation = Quaternion.Lerp(_fishProxy.transform.rotation, Quaternion.LookRotation(desiredDir), Time.deltaTime * 10);
                _fishParticle.transform.position = new Vector3(_fishProxy.transform.position.x, _activeBobber.transform.position.y + 0.3f, _fishProxy.transform.position.z);
            }
        }

        // At full tension, reeling in snaps the line and otherwise the fish escapes. The owner
        // decides either way.
        _lineTension = Mathf.Clamp01(_lineTension);
        if (_lineTension >= 1)
        {
            _fishingLine.CableLength = distanceFromPlayer;

            _fishingRodIK.solver.IKPositionWeight = 0f;

            if (_reelingIn)
            {
                if(Owner.IsOwner)
                {
                    ReplicatedLineSnap();
                }
            }
            else
            {
                if(Owner.IsOwner)
                {
                    ReplicatedFishEscape();
                }
            }
        }

        // The reel turns with bobber speed, capped at a speed of 2. It spins back up to 10 degrees
        // a step while line goes out, and forward up to 5 while reeling a bobber that no fish is
        // pulling.
        float rotateRate = Mathf.Clamp(_bobberMovingSpeed * 0.5f, 0f, 1f);
        if (_reelingOut)
        {
            
            _fishingReel.transform.Rotate(-(rotateRate * 10f), 0, 0);
        }
        else
        {
            if (_reelingIn && _fishPulling == false)
            {
                _fishingReel.transform.Rotate((rotateRate * 5f), 0, 0);
            }
        }
    }

    /// <summary>
    /// Posts the escape to peers in multiplayer modes, then applies it locally.
    /// </summary>
    private void ReplicatedFishEscape()
    {
        if (Renmelia.MPExtensions.IsMultiplayer(Prinelix.Game.Mode))
        {
            new ReplicateFishEscape
            {
                FishingRod = this
            }.Post();
        }

        FishEscape();
    }

    /// <summary>
    /// Unhooks the fish and clears fight state but keeps the bobber attached, so the cast continues
    /// and can bite again later.
    /// </summary>
    private void FishEscape()
    {
        FishEscaped?.Invoke();

        _activeBobber?.rigidbody.AddForce(new Vector3(0, -7, 0), ForceMode.VelocityChange);

        if (_currentFishable != null)
        {
            _currentFishable.Hook(false);
            _currentFishable = null;
        }

        ResetBobber(false);

        Prinelix.UI.LocalizedNotification.Post(Owner, Prinelix.UI.NotificationPriority.Immediate, 4, "FISHING_ROD_NTF_FISH_GOT_AWAY_DESC");
    }

    /// <summary>
    /// Posts the snap to peers in multiplayer modes, then applies it locally.
    /// </summary>
    private void ReplicatedLineSnap()
    {
        if (Renmelia.MPExtensions.IsMultiplayer(Prinelix.Game.Mode))
        {
            new ReplicateLineSnap
            {
                FishingRod = this
            }.Post();
        }

        LineSnap();
    }

    /// <summary>
    /// Unhooks the fish and detaches the bobber, leaving it in the world with no rod reference and
    /// nothing returned to storage.
    /// </summary>
    private void LineSnap()
    {
        LineSnapped?.Invoke();

        _activeBobber?.rigidbody.AddForce(new Vector3(0, -7, 0), ForceMode.VelocityChange);

        if (_currentFishable != null)
        {
            _currentFishable.Hook(false);
            _currentFishable = null;
        }

        ResetBobber();

        Prinelix.UI.LocalizedNotification.Post(Owner, Prinelix.UI.NotificationPriority.Immediate, 4, "FISHING_ROD_NTF_LINE_SNAPPED_DESC");
    }

    /// <summary>
    /// Posts the collect to peers in multiplayer modes, then applies it locally.
    /// </summary>
    private void ReplicatedCollectBobber()
    {
        if (Renmelia.MPExtensions.IsMultiplayer(Prinelix.Game.Mode))
        {
            new ReplicateCollectBobber
            {
                FishingRod = this
            }.Post();
        }

        CollectBobber();
    }

    /// <summary>
    /// Returns the bobber to the holder's storage. CheckBobber must run before ResetBobber, which
    /// clears the hooked fish it rewards. Reload(null) then shows the next stored bobber on the
    /// rod.
    /// </summary>
    private void CollectBobber()
    {
        if (_activeBobber == null)
        {
            return;
        }

        _activeBobber.CanCollect = true;
        Owner.Holder.Storage.Push(_activeBobber);

        CheckBobber();

        ResetBobber();
        Reload(null);
    }

    /// <summary>
    /// Awards a catch only when a fish is hooked and the owner is out of water. Only the owner
    /// marks the fish caught, and the experience and stats events are raised on each instance that
    /// runs this.
    /// </summary>
    private void CheckBobber()
    {
        if(_currentFishable == null)
        {
            return;
        };

        if(Owner.Movement.InWater)
        {
            return;
        }

        if(Owner.IsOwner)
        {
            _currentFishable.Catch();
        }

        EventManager.RaiseEvent(new ExperienceEvent(Owner.Id, Skills.HUNTING, ExpSource.SMALL_KILL));
        EventManager.RaiseEvent(new AddStatsEvent(Owner.Id, new Stats() { FishFished = 1 }));
        
        // Only the master spawns the caught fish item. It goes into storage when there is room,
        // otherwise it appears at the owner's position.
        if(Renmelia.MPExtensions.IsMaster(Prinelix.Game.Mode))
        {
            Interactive_FISH fish = Renmelia.MultiplayerMng.Instantiate<Interactive_FISH>(
                _currentFishable.FishingData.FishPrefab.PrefabId,
                Renmelia.MiniGuid.New(),
                null
            );
            if(Owner.Holder.Storage.CanPush(fish, true))
            {
                Owner.Holder.Storage.ReplicatedPush(fish);
            }
            else
            {
                fish.transform.position = Owner.transform.position;
            }
        }
        
        Prinelix.UI.LocalizedNotification.Post(Owner, Prinelix.UI.NotificationPriority.Immediate, 4, "FISHING_ROD_NTF_CAUGHT_FISH_DESC", _currentFishable.FishingData.FishPrefab.DisplayName);
        
    }

    /// <summary>
    /// Clears all fight state, destroys the fish proxy and resets tension to 0.5. When detachBobber
    /// is false the bobber stays active, which FishEscape relies on. Input is released only if this
    /// rod still holds it.
    /// </summary>
    private void ResetBobber(bool detachBobber = true)
    {
        if (detachBobber)
        {
            if (_activeBobber != null)
            {
                _activeBobber.AttachedFishingRod = null;
            }
            _activeBobber = null;
        }

        if (_fishProxy != null)
        {
            _fishProxy.gameObject.Destroy();
            _fishProxy = null;
        }

        _currentFishable = null; 
        _fishingReelRope.localScale = Vector3.one;
        _bobberStuckTimer = 0f;
        _bobberMovingSpeed = 0f;
        _lineTension = 0.5f;
        _fishPulling = false;

        if(Owner?.GameInput.CurrentHandler == this)
        {
            Owner.GameInput.CurrentHandler = null;
        }

        BobberReset?.Invoke();
    }

    public bool CanReloadWith(IPickupable pickupable)
    {
        return pickupable.CraftingType.InteractiveType == InteractiveType.TOOLS_BOBBER;
    }

    /// <summary>
    /// Always resets first. A given bobber is used only if it is a bobber of the bobber crafting
    /// type; with no pickupable, the first bobber in storage is used. _reloaded ends true only when
    /// a proxy was shown.
    /// </summary>
    public void Reload(IPickupable pickupable)
    {
        ResetBobber();
        Prinelix.Crafting.Interacting_FISHING_BOBBER bobber;
        if (pickupable.IsNullOrDestroyed() == false)
        {
            bobber = pickupable as Prinelix.Crafting.Interacting_FISHING_BOBBER;
            if (bobber!= null &&
               CanReloadWith(bobber))
            {
                CreateBobberProxy(bobber);
                _reloaded = true;
            }
        }
        else
        {
            bobber = Owner.Holder.Storage.Get<Prinelix.Crafting.Interacting_FISHING_BOBBER>();
            if (bobber != null)
            {
                CreateBobberProxy(bobber);
                _reloaded = true;
            }
        }

    }

    /// <summary>
    /// Refuses while a bobber is out, and otherwise applies the same choice of bobber as Reload.
    /// </summary>
    public bool ValidateSecondary(IBase obj)
    {
        if (_activeBobber != null)
        {
            return false;
        }

        Prinelix.Crafting.Interacting_FISHING_BOBBER bobber;
        if (obj.IsNullOrDestroyed() == false)
        {
            bobber = obj as Prinelix.Crafting.Interacting_FISHING_BOBBER;
            if (bobber != null &&
                CanReloadWith(bobber))
            {
                return true;
            }
        }
        else
        {
            bobber = Owner.Holder.Storage.Get<Prinelix.Crafting.Interacting_FISHING_BOBBER>();
            if (bobber != null)
            {
                return true;
            }
        }

        return false;
    }

    public void PreSecondary()
    {
        BaseActionUtilities.Populate(ActionEventData, this);
        _charged.Invoke(this, ActionEventData);
    }

    /// <summary>
    /// Casts whichever bobber storage returns first. The bobber is moved onto the camera ray, 5
    /// units long, at the same distance from the ray origin as the rod's proxy, so it leaves along
    /// the aim line.
    /// </summary>
    public void UseSecondary()
    {
        Prinelix.Crafting.Interacting_FISHING_BOBBER bobber = Owner.Holder.Storage.Get<Prinelix.Crafting.Interacting_FISHING_BOBBER>();

        if (bobber != null)
        {
            Owner.Holder.Storage.Pop(bobber);
            bobber.transform.position = _bobberProxy.transform.position;
            PrinelixRay playerRay = Owner.PlayerCamera.GetRay(5);
            float originalDistance = Vector3.Distance(bobber.transform.position, playerRay.OriginPoint);
            bobber.transform.position = playerRay.OriginPoint;
            bobber.transform.LookAt(playerRay.EndPoint);
            bobber.transform.position += bobber.transform.forward * originalDistance;

            // Stops the bobber colliding with the rod it leaves from.
            Physics.IgnoreCollision(bobber.GetComponent<Collider>(), GetComponent<Collider>(), true);
            _activeBobber = bobber;
            _activeBobber.AttachedFishingRod = this;

            bobber.rigidbody.AddForce(bobber.transform.forward * _bobberCastSpeed, ForceMode.Impulse);
            bobber.transform.up = Vector3.up;
            bobber.rigidbody.constraints = RigidbodyConstraints.FreezeRotationZ;
            bobber.rigidbody.constraints = RigidbodyConstraints.FreezeRotationX;
            // Marks the cast so DoReel runs its casting phase next step.
            _casting = true;
            _bobberProxy.gameObject.SetActive(false);
            _reloaded = false;
            BaseActionUtilities.Populate(ActionEventData, this);
            _usedSecondary.Invoke(this, ActionEventData);
        }

    }

    public void PostSecondary()
    {
    }

    /// <summary>
    /// Every dodgeRate seconds picks, with even odds, one of the two horizontal directions
    /// perpendicular to the line from bobber to owner.
    /// </summary>
    private void ZigZagWaypoint(float dodgeRate)
    {
        _fishAvoidTimer = _fishAvoidTimer +Time.deltaTime;
        
        if (_fishAvoidTimer > dodgeRate)
        {
            _fishAvoidTimer = 0f;
            
            Vector3 dir = Owner.transform.position - _activeBobber.transform.position;
            dir.y = 0;
            dir.Normalize();

            Vector3 side = Vector3.Cross(dir, Vector3.up);

            _fishRandomDir = (UnityEngine.Random.value < 0.5f) ? -side : side;
        }
    }

    /// <summary>
    /// Shows the proxy with the bobber's shared mesh and material.
    /// </summary>
    private void CreateBobberProxy(Prinelix.Crafting.Interacting_FISHING_BOBBER bobber)
    {
        _bobberProxy.MeshFilter.sharedMesh = bobber.Proxy.MeshFilter.sharedMesh;
        _bobberProxy.Renderer.sharedMaterial = bobber.Proxy.MeshRenderer.sharedMaterial;
        _bobberProxy.gameObject.SetActive(true);
    }

    /// <summary>
    /// Overshooting ease over value clamped to 0..1: 0 gives start, 1 gives end, 0.1 gives about
    /// 31% of the way and 0.5 about 105%.
    /// </summary>
    private float Spring(float start, float end, float value)
    {
        value = Mathf.Clamp01(value);
        value = (Mathf.Sin(value * Mathf.PI * (0.2f + 2.5f * value * value * value)) * Mathf.Pow(1f - value, 2.2f) + value) * (1f + (1.2f * (1f - value)));
        return start + (end - start) * value;
    }

    /// <summary>
    /// Applies Spring separately to each axis with the same time.
    /// </summary>
    private Vector3 SpringVector(Vector3 from, Vector3 to, float time)
    {
        return new Vector3(Spring(from.x, to.x, time), Spring(from.y, to.y, time), Spring(from.z, to.z, time));
    }
}

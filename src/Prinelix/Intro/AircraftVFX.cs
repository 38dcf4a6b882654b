/*
 * Drives the end-game aircraft scene. It spawns reward pieces when the hangar is first entered and
 * reveals the aircraft station once all objectives are complete. It then runs a chain of timed MEC
 * coroutines that seat the players in the cockpit, play each cockpit interaction, fly the aircraft
 * on a short steerable flight and end in a crash scene, video and credits. Several of these
 * coroutines run at once and read and write shared state: the player fields, the coroutine
 * handles, the propeller speeds and the camera clamp flag. Cockpit entry is mirrored to peers
 * through a nested multiplayer message, and the hangar and completion flags persist through Save
 * and Load.
 */
using System.Collections.Generic;
using Prinelix.Attributes;
using Prinelix.Events;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.UI;
using Renmelia;
using MEC;
using UnityEngine;

namespace Prinelix.Intro
{
    public class AircraftVFX : Renmelia.ReplicableMonoBehaviour, ISaveable
    {
        /// <summary>
        /// Filled lazily by the ReferenceId getter and stays default until that getter is first
        /// read.
        /// </summary>
        private MiniGuid _referenceId;
        /// <summary>
        /// The pilot. In multiplayer it is the server peer's player on every peer; otherwise it is
        /// the first registered player. The cockpit and crash sequences use it without a null
        /// check, so Start must have run before them.
        /// </summary>
        private IPlayer _player1;
        /// <summary>
        /// Optional backseat passenger. It is null when no second player is found or after a
        /// disconnect with player id 1, so each use is guarded by a null check.
        /// </summary>
        private IPlayer _player2;
        /// <summary>
        /// Not null after Start, because a missing speech component is replaced with a null-object
        /// instance.
        /// </summary>
        private IPlayerSpeech _player1Speech;

        /// <summary>
        /// SpawnGyroRewardPieces reads indices 0 to 2, so at least three positions must be
        /// assigned.
        /// </summary>
        [SerializeField] private Transform[] _gyroRewardPiecePositions;
        [SerializeField] private GameObject _aircraftStation;
        [SerializeField] private GameObject _cockpitInteraction;
        /// <summary>
        /// Read every frame by ClampCamera while the clamp coroutine runs. True locks the view to a
        /// 10 by 10 window; false opens it to 60 by 45.
        /// </summary>
        private bool _tightCameraClamp;

        [Header("SOUND FX")]

        [SerializeField] private AudioClip _enterHangarClip;
        [SerializeField] private AudioClip _enterCockpitClip;
        [SerializeField] private AudioClip _cockpitCheckClip;
        [SerializeField] private AudioClip _cockpitStartEngineClip;
        [SerializeField] private AudioClip _cockpitCloseClip;
        [SerializeField] private AudioClip _cockpitRailClip;
        [SerializeField] private AudioClip _cockpitThrottleClip;
        [SerializeField] private AudioClip _cockpitLaunchClip;
        [SerializeField] private AudioClip _cockpitCrashClip;
        [SerializeField] private AudioClip _objectiveCompletedClip;
        [SerializeField] private AudioClip _objectivesCompletedClip;

        [Header("SOUND ENGINE")]

        [SerializeField] private AudioSource _idleEngineAudio;
        [SerializeField] private AudioLowPassFilter _idleEngineAudioFilter;
        [SerializeField] private AudioSource _throttledEngineAudio;

        [Header("ANIMATION")]

        [SerializeField] private Transform _enterHangarPosition;
        [SerializeField] private Transform _endHangarPosition;

        [SerializeField] private Transform _cockpitOperatingPosition;
        [SerializeField] private Transform _backseatOperatingPosition;

        [SerializeField] private Animator _aircraftAnimator;
        [SerializeField] private Animation _aircraftTakeOffAnimation;

        [SerializeField] private Animation _crashAnimation;
        [SerializeField] private Transform _crashAircraftTrans;
        [SerializeField] private Transform _crashPrivateJetTrans;

        [Header("VISUALS")]

        [SerializeField] private Transform _aircraft;
        [SerializeField] private Transform _aircraftRail;
        [SerializeField] private Transform _rail;
        [SerializeField] private Transform _engingeHatch;
        [SerializeField] private Transform _fuelHatch1;
        [SerializeField] private Transform _fuelHatch2;
        [SerializeField] private GameObject _trolley;

        [SerializeField] private GameObject _enginePart;
        [SerializeField] private GameObject _propellerPart;

        [SerializeField] private Transform _propeller;

        [SerializeField] private GameObject _cockpitLights;

        [SerializeField] private GameObject _crashImpact;

        [SerializeField] private Light _ambientLight;

        /// <summary>
        /// Set through Initialize. EnterCockpit_Sequence dereferences it to complete the final
        /// objective, so Initialize must run before the cockpit is entered.
        /// </summary>
        private AircraftManager _aircraftManager;

        private CoroutineHandle _enterHangarSequence;
        private CoroutineHandle _enterCockpitSequence;
        private CoroutineHandle _completedObjectiveSequence;
        private CoroutineHandle _completedObjectivesSequence;
        private CoroutineHandle _interactionSequence;
        private CoroutineHandle _flyingSequence;
        private CoroutineHandle _crashSequence;
        /// <summary>
        /// The propeller and camera clamp coroutines loop forever. They stop only when these
        /// handles are killed, at the end of the crash sequence or in OnDestroy.
        /// </summary>
        private CoroutineHandle _rotatePropeller;
        private CoroutineHandle _clampCamera;

        /// <summary>
        /// Persisted flags. The first makes EnterHangar play its sequence only once; the second
        /// does the same for the objectives-completed sequence.
        /// </summary>
        private bool _enteredHangar;
        private bool _completed;

        [Header("EVENTS")]
        public UnityEngine.Events.UnityEvent ObjectivesComplete;

        [SerializeField] private PrivateJet_Assetloader _introAssetLoader;

        /// <summary>
        /// The current propeller speed ramps up by 0.1 per second towards the maximum set by the
        /// engine steps: 0.3 after start-up, 1 after engaging the engine, and 2 when skipping to
        /// launch.
        /// </summary>
        private float _curPropellerSpeed;
        private float _maxPropellerSpeed;

        /// <summary>
        /// Legacy id string that SpawnGyroRewardPieces converts to a numeric prefab id.
        /// </summary>
        [SerializeField] private string _gyroPartID = "aa5bb8d8-fd1b-4902-83a9-94b375d0d0dc";

        /// <summary>
        /// The setter discards any value. The getter assigns the fixed aircraft constant while the
        /// field is still default, so every instance reports the same id.
        /// </summary>
        public override MiniGuid ReferenceId {
            get {
                if(_referenceId.IsDefault())
                {
                    _referenceId = MiniGuid.INTERACTIVE_AIRCRAFT_VFX;
                }

                return _referenceId;
            }
            set { }
        }

        private void Start()
        {
            _player1 = Game.Mode.IsMultiplayer() ? PlayerRegistry.ServerPeer.Player : PlayerRegistry.AllPlayers[0];
            // A second player is taken only when the mode reports more than one player and the
            // registry actually holds a non-null second entry.
            if (Renmelia.MPExtensions.GetPlayersCount(Game.Mode) > 1 && PlayerRegistry.AllPlayers.Count > 1)
            {
                if(PlayerRegistry.AllPlayers[1] != null)
                {
                    _player2 = PlayerRegistry.AllPlayers[1];
                }
            }

            // Paired with the RemoveListener call in OnDestroy.
            EventManager.AddListener<PlayerDisconnectedEvent>(RemotePlayerDisconnected_Event);

            AudioTools.FixMixerGroups(_idleEngineAudio);
            AudioTools.FixMixerGroups(_throttledEngineAudio);

            // Falls back to a shared null-object instance, so later speech calls get a usable
            // object.
            _player1Speech = (IPlayerSpeech)_player1.PlayerSpeech ?? NullObject<NullPlayerSpeech>.Instance;

            // The crash-scene objects, the cockpit interaction and the cockpit lights start
            // hidden; later sequences switch each one on at its own step.
            _crashAircraftTrans.gameObject.SetActive(false);
            _crashPrivateJetTrans.gameObject.SetActive(false);
            _crashAnimation.gameObject.SetActive(false);
            _cockpitInteraction.gameObject.SetActive(false);
            _cockpitLights.gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            // Stops each stored sequence, so none keeps running against scene objects after this
            // component is destroyed.
            Timing.KillCoroutines(_enterHangarSequence);
            Timing.KillCoroutines(_enterCockpitSequence);
            Timing.KillCoroutines(_completedObjectiveSequence);
            Timing.KillCoroutines(_completedObjectivesSequence);
            Timing.KillCoroutines(_interactionSequence);
            Timing.KillCoroutines(_flyingSequence);
            Timing.KillCoroutines(_crashSequence);
            Timing.KillCoroutines(_rotatePropeller);
            Timing.KillCoroutines(_clampCamera);

            EventManager.RemoveListener<PlayerDisconnectedEvent>(RemotePlayerDisconnected_Event);
        }

        public void RemotePlayerDisconnected_Event(PlayerDisconnectedEvent e)
        {
            // A disconnect with player id 1 clears the passenger reference. Every later passenger
            // use is null-guarded, so the sequences continue for the pilot alone.
            if (e.PlayerId == 1)
            {
                _player2 = null;
            }
        }

        /// <summary>
        /// Must run before EnterCockpit_Sequence reaches its objective step, which dereferences the
        /// manager.
        /// </summary>
        public void Initialize(AircraftManager aircraftManager)
        {
            _aircraftManager = aircraftManager;
        }

        #region Animation & Sounds

        /// <summary>
        /// Sets an Animator trigger, so the name must match a trigger parameter in the aircraft's
        /// controller.
        /// </summary>
        private void PlayAircraftAnimation(string animationName)
        {
            _aircraftAnimator.SetTrigger(animationName);
        }

        private void PlayCharacterAnimation(IPlayer player, string animationName)
        {
            player.Character.PlayEventAnimation(animationName);
        }

        /// <summary>
        /// Moves both the movement transform and the character model so the two stay in agreement.
        /// </summary>
        private void SetCharacterPosition(IPlayer player, Transform trans)
        {
            player.Movement.transform.position = trans.position;
            player.Movement.transform.rotation = trans.rotation;

            player.Character.SetPosition(trans.position);
            player.Character.SetRotation(trans.rotation);
        }

        /// <summary>
        /// Seats the passenger for SkipToLaunch. The player is frozen, placed at the backseat, and
        /// parented to it with zero local offset so the character follows the moving aircraft. It
        /// then loops the cockpit idle animation.
        /// </summary>
        private void SetPlayer2()
        {
            if (_player2 == null)
            {
                return;
            }

            FreezePlayer(_player2);
            SetCharacterPosition(_player2, _backseatOperatingPosition);

            _player2.Character.transform.parent = _backseatOperatingPosition;
            _player2.Character.transform.localPosition = Vector3.zero;

            _player2.Character.PlayingEventAnimation = true;
            PlayCharacterAnimation(_player2, "EndGame_Cockpit_Idle");
        }

        /// <summary>
        /// Acts only on the locally owned player. IsBusy is a counter, so each FreezePlayer call
        /// must be matched by one ResetCharacter call.
        /// </summary>
        private void FreezePlayer(IPlayer player)
        {
            if (!player.IsOwner)
            {
                return;
            }

            player.Movement.IsBusy++;
            player.Movement.IsInCutscene = true;
            player.Movement.CharacterController.enabled = false;
        }

        /// <summary>
        /// Undoes FreezePlayer for the owner: decrements the busy counter and re-enables
        /// cutscene-free movement and the character controller.
        /// </summary>
        private void ResetCharacter(IPlayer player)
        {
            if (!player.IsOwner)
            {
                return;
            }

            player.Movement.IsBusy--;
            player.Movement.IsInCutscene = false;
            player.Movement.CharacterController.enabled = true;
        }

        /// <summary>
        /// ShakeCamera takes the duration first, so the arguments are swapped here. Both players
        /// shake with the same values.
        /// </summary>
        private void CameraShakeEffect(float magnitude, float duration)
        {
            _player1.PlayerCamera.CameraMovement.ShakeCamera(duration, magnitude);

            if (_player2 != null)
            {
                _player2.PlayerCamera.CameraMovement.ShakeCamera(duration, magnitude);
            }
        }

        /// <summary>
        /// Tweens from the pilot's current field of view to the target. For example, a 60 degree
        /// view passed through CameraSpeedEffect(90, 1) widens to 90 over one second.
        /// </summary>
        private void CameraSpeedEffect(float fov, float duration)
        {
            LeanTween.value(gameObject, UpdateCameraSpeedEffect, _player1.PlayerCamera.Camera.fieldOfView, fov, duration);
        }

        /// <summary>
        /// Writes the same value to both cameras, so the passenger's view follows the pilot's tween
        /// rather than its own.
        /// </summary>
        private void UpdateCameraSpeedEffect(float fov)
        {
            _player1.PlayerCamera.Camera.fieldOfView = fov;

            if (_player2 != null)
            {
                _player2.PlayerCamera.Camera.fieldOfView = fov;
            }
        }

        /// <summary>
        /// With one player, index 0 is returned at once. Otherwise a linear scan keeps the smallest
        /// distance, and ties keep the earlier player because only a strictly smaller distance
        /// replaces it. With players 3 and 5 units away, the first is returned.
        /// </summary>
        private IPlayer GetClosestPlayer(Vector3 position)
        {
            var closestPlayer = PlayerRegistry.AllPlayers[0];

            if (Game.Mode.GetPlayersCount() == 1)
            {
                return closestPlayer;
            }

            var closestDist = float.PositiveInfinity;

            for (var i = 0; i < PlayerRegistry.AllPlayers.Count; i++)
            {
                var player = PlayerRegistry.AllPlayers[i];

                var dir = position - player.transform.position;
                var dist = dir.magnitude;

                if (dist < closestDist)
                {
                    closestDist = dist;
                    closestPlayer = player;
                }
            }

            return closestPlayer;
        }
        #endregion

        /// <summary>
        /// After the first call, or after loading a save with the flag set, only the carrier
        /// ambience is restarted; the cutscene and the reward spawn are skipped.
        /// </summary>
        public void EnterHangar()
        {
            if (_enteredHangar)
            {
                PlayTrack(TrackType.Ambience_Carrier);
                return;
            }

            _enteredHangar = true;

            _enterHangarSequence = Timing.RunCoroutine(EnterHangar_Sequence());
        }

        /// <summary>
        /// Spawns the rewards, then plays an 8 second scripted entry for whichever player is
        /// closest to the entry point. During it the player is frozen, the camera follows the rig,
        /// and mouse look is off. Afterwards the camera is restored, the player is placed at the
        /// end position and released, and the ambience starts.
        /// </summary>
        private IEnumerator<float> EnterHangar_Sequence()
        {
            SpawnGyroRewardPieces();

            var closestPlayer = GetClosestPlayer(_enterHangarPosition.position);

            closestPlayer.Character.PlayingEventAnimation = true;

            SetCharacterPosition(closestPlayer, _enterHangarPosition);
            PlayCharacterAnimation(closestPlayer, "EndGame_EnterHangar");
            FreezePlayer(closestPlayer);

            closestPlayer.PlayerCamera.CameraMovement.SetRotation(closestPlayer.Character.CharacterFirstPerson.CameraRigPosition);
            closestPlayer.PlayerCamera.CameraMovement.SetCameraTarget(closestPlayer.Character.CharacterFirstPerson.CameraRigPosition);
            closestPlayer.PlayerCamera.MouseLook.enabled = false;
            AudioManager.GetAudioPlayer().Play2D(_enterHangarClip, AudioMixerChannel.FX, AudioPlayMode.Single);

            yield return Timing.WaitForSeconds(8);

            closestPlayer.PlayerCamera.CameraMovement.ResetCameraTarget();
            closestPlayer.PlayerCamera.CameraMovement.SetPosition(closestPlayer.Character.CharacterFirstPerson.CameraRigPosition);
            // Mouse look comes back only for the local owner.
            closestPlayer.PlayerCamera.MouseLook.enabled = closestPlayer.IsOwner;

            SetCharacterPosition(closestPlayer, _endHangarPosition);

            closestPlayer.Character.PlayingEventAnimation = false;
            ResetCharacter(closestPlayer);
            PlayTrack(TrackType.Ambience_Carrier);

            Timing.KillCoroutines(_enterHangarSequence);
        }

        /// <summary>
        /// Clients return early. Any other mode creates three pieces through MultiplayerMng, each
        /// with a fresh id.
        /// </summary>
        private void SpawnGyroRewardPieces()
        {
            if (Game.Mode.IsClient())
            {
                return;
            }

            // A result of 0 logs an error.
            uint prefabID = Prefabs.ConvertLegacyPrefabId(_gyroPartID);
            if (prefabID == 0)
            {
                Debug.LogError($"{GetType().Name} :: {nameof(SpawnGyroRewardPieces)} : Missing Gyrocopter Reward Piece!");
            }

            // One piece is created at each of the first three positions, using that position's
            // rotation.
            for (var i = 0; i < 3; i++)
            {
                MultiplayerMng.Instantiate<SaveablePrefab>(prefabID, _gyroRewardPiecePositions[i].position, _gyroRewardPiecePositions[i].rotation, MiniGuid.New());
            }
        }

        /// <summary>
        /// Runs once. The flag set here, and the same flag restored by Load, blocks any later call.
        /// </summary>
        public void EndGameObjectives_ObjectivesCompleted()
        {
            if (_completed)
            {
                return;
            }

            _completedObjectivesSequence = Timing.RunCoroutine(ObjectivesCompleted_Sequence());
            _completed = true;
        }

        /// <summary>
        /// Parts and fuel hatches change at once, before the first wait. The station appears after
        /// 0.5 s plus 70% of the jingle plus 4 s; with a 10 s clip that is 0.5 + 7 + 4 = 11.5 s.
        /// </summary>
        private IEnumerator<float> ObjectivesCompleted_Sequence()
        {
            ActivateParts();
            CloseFuelHatches();

            yield return Timing.WaitForSeconds(0.5f);

            AudioManager.GetAudioPlayer().Play2D(_objectivesCompletedClip, AudioMixerChannel.Music, AudioPlayMode.Single);

            yield return Timing.WaitForSeconds(_objectivesCompletedClip.length * 0.7f);

            _player1Speech?.Play("STATUS_END_OBJECTIVES_COMPLETED", _player1.Gender, false);

            yield return Timing.WaitForSeconds(4f);

            _aircraftStation.SetActive(true);

            Timing.KillCoroutines(_completedObjectivesSequence);

            ObjectivesComplete?.Invoke();
        }

        /// <summary>
        /// While a previous stinger is still in its half-second delay, further calls are dropped,
        /// so completions close together produce one sound.
        /// </summary>
        public void EndGameObjectives_ObjectiveCompleted()
        {
            if (_completedObjectiveSequence.IsRunning)
            {
                return;
            }

            _completedObjectiveSequence = Timing.RunCoroutine(ObjectiveCompleted_Sequence());
        }

        private IEnumerator<float> ObjectiveCompleted_Sequence()
        {
            yield return Timing.WaitForSeconds(0.5f);

            AudioManager.GetAudioPlayer().Play2D(_objectiveCompletedClip, AudioMixerChannel.FX, AudioPlayMode.Single);
        }

        /// <summary>
        /// Marks the multiplayer session busy, switches each locally owned player to first person,
        /// and starts the cockpit sequence. Replication happens only through
        /// ReplicatedEnterCockpit.
        /// </summary>
        private void EnterCockpit()
        {
            if (Game.Mode.IsMultiplayer())
            {
                MultiplayerMng.UpdateSessionToken_IsBusy(true);
            }

            if (_player1.IsOwner)
            {
                _player1.PlayerCamera.SetCameraMode(CameraViewMode.FIRST_PERSON);
            }

            if (_player2 != null && _player2.IsOwner)
            {
                _player2.PlayerCamera.SetCameraMode(CameraViewMode.FIRST_PERSON);
            }

            _enterCockpitSequence = Timing.RunCoroutine(EnterCockpit_Sequence());
        }

        /// <summary>
        /// Posts the message to peers, then runs locally. Receivers call EnterCockpit directly, so
        /// they do not post the message again.
        /// </summary>
        public void ReplicatedEnterCockpit()
        {
            if (Game.Mode.IsMultiplayer())
            {
                new ReplicateEnterCockpit()
                {
                    aircraftVFX = this
                }.Post();
            }

            EnterCockpit();
        }

        private IEnumerator<float> EnterCockpit_Sequence()
        {
            // Every player hides the held item, is frozen and gets a fixed camera target; only
            // owners have their input maps switched.
            EventManager.RaiseEvent(new EndGameSequenceEvent());
            EventManager.RaiseEvent(new FreezeNotificationsEvent(true));

            foreach (var player in PlayerRegistry.AllPlayers)
            {
                if (player.IsOwner)
                {
                    player.Input.SetAndCacheMapsEnabled(false, 0);
                    player.Input.SetAndCacheMapsEnabled(true, 10);
                }

                player.Character.HideCurrentItem();

                FreezePlayer(player);

                player.PlayerCamera.CameraMovement.SetRotation(player.Character.CharacterFirstPerson.CameraRigPosition);
                player.PlayerCamera.CameraMovement.SetCameraTarget(player.Character.CharacterFirstPerson.CameraRigPosition);
                player.PlayerCamera.MouseLook.enabled = false;
            }

            ClearWeatherEvents();
            PlayTrack(TrackType.Ambience_Cockpit);
            _aircraftStation.SetActive(false);

            // Hours until the next 16:00: at 10:00 this gives 6, and at 20:00 it gives 24 - 4 =
            // 20. The hours become seconds and are split over three, so Tick advances by dif /
            // TIME_SCALE in about three real seconds.
            var midnightDif = Mathf.Abs(GameTime.Instance.MilitaryTime - 16f);
            if (GameTime.Instance.MilitaryTime > 16)
            {
                midnightDif = 24 - midnightDif;
            }

            var dif = midnightDif * 60 * 60;

            var rate = dif / 3 / GameTime.TIME_SCALE;

            // Past 16:00, the first loop runs time forward until it wraps past midnight, clearing
            // weather every frame; the second loop then runs up to 16:00. At exactly 16:00 both
            // loops are skipped.
            while (GameTime.Instance.MilitaryTime > 16f)
            {
                GameTime.Instance.Tick += Time.deltaTime * rate;
                ClearWeatherEvents();
                yield return 0f;
            }

            while (GameTime.Instance.MilitaryTime < 16f)
            {
                GameTime.Instance.Tick += Time.deltaTime * rate;
                yield return 0f;
            }

            // Intensity drops by one unit per second, so a light at 1.5 takes about 1.5 s to fade.
            // The light is disabled once it reaches zero or below.
            while (_ambientLight.intensity > 0)
            {
                _ambientLight.intensity -= Time.deltaTime;
                if (_ambientLight.intensity <= 0)
                {
                    _ambientLight.enabled = false;
                }
                yield return 0f;
            }

            ClearWeatherEvents();
            // Sets the clock to 16 without raising time events and pauses it, holding that hour
            // for the rest of the scene until the crash setup changes it.
            GameTime.Instance.MilitaryTime_NoEvents = 16;
            GameTime.Instance.Paused = true;

            yield return Timing.WaitForSeconds(0.5f);

            _player1.PlayerCamera.CameraMovement.ResetCameraTarget();
            _player1.PlayerCamera.MouseLook.enabled = _player1.IsOwner;

            if (_player2 != null)
            {
                _player2.PlayerCamera.CameraMovement.ResetCameraTarget();
                _player2.PlayerCamera.MouseLook.enabled = _player2.IsOwner;
            }

            // The clamp coroutine starts in tight mode while the entry animations play; the flag
            // is loosened once the players are parented to their seats.
            _tightCameraClamp = true;
            ClampCameras();

            _player1.Character.PlayingEventAnimation = true;
            SetCharacterPosition(_player1, _cockpitOperatingPosition);
            PlayCharacterAnimation(_player1, "EndGame_EnterCockpit");
            PlayAircraftAnimation("Cockpit_Enter");

            if (_player2 != null)
            {
                _player2.Character.PlayingEventAnimation = true;
                SetCharacterPosition(_player2, _backseatOperatingPosition);
                PlayCharacterAnimation(_player2, "EndGame_EnterCockpit_2");
            }

            AudioManager.GetAudioPlayer().Play2D(_enterCockpitClip, AudioMixerChannel.FX, AudioPlayMode.Single);

            yield return Timing.WaitForSeconds(1);

            // Depends on Initialize having supplied the manager.
            _aircraftManager.Objectives.CompleteFinalObjective();

            yield return Timing.WaitForSeconds(8);

            // After the 8 s entry animation, the positions are applied again and the characters
            // are parented to their seats with zero offset, so they move with the aircraft.
            SetCharacterPosition(_player1, _cockpitOperatingPosition);

            _player1.Character.transform.parent = _cockpitOperatingPosition;
            _player1.Character.transform.localPosition = Vector3.zero;

            if (_player2 != null)
            {
                SetCharacterPosition(_player2, _backseatOperatingPosition);

                _player2.Character.transform.parent = _backseatOperatingPosition;
                _player2.Character.transform.localPosition = Vector3.zero;
            }

            yield return Timing.WaitForSeconds(1);

            _tightCameraClamp = false;

            // Pilot and passenger become invincible and have sunburn exposure reset; then the
            // first cockpit step starts.
            _player1.Statistics.Invincible = true;
            var sunburn = _player1.Statistics.GetPlayerEffect<Sunburn>();
            if (sunburn != null)
            {
                sunburn.ResetExposure();
            }

            if (_player2 != null)
            {
                _player2.Statistics.Invincible = true;
                var sunburn2 = _player2.Statistics.GetPlayerEffect<Sunburn>();
                if (sunburn2 != null)
                {
                    sunburn2.ResetExposure();
                }
            }

            InteractionCheck(InteractionSequence.CheckSystems);
        }

        /// <summary>
        /// Kills whatever step is running before starting the requested one, so only one
        /// interaction sequence runs at a time. A value without a case leaves none running. Every
        /// step except TakeOff ends by activating the cockpit interaction object again.
        /// </summary>
        public void InteractionCheck(InteractionSequence sequence)
        {
            Timing.KillCoroutines(_interactionSequence);

            switch (sequence)
            {
                case InteractionSequence.CheckSystems:
                    {
                        _interactionSequence = Timing.RunCoroutine(InteractionCheck_Sequence());
                        break;
                    }

                case InteractionSequence.StartEngine:
                    {
                        _interactionSequence = Timing.RunCoroutine(InteractionStartEngine_Sequence());
                        break;
                    }

                case InteractionSequence.CloseCockpit:
                    {
                        _interactionSequence = Timing.RunCoroutine(InteractionCloseCockpit_Sequence());
                        break;
                    }

                case InteractionSequence.EngageRail:
                    {
                        _interactionSequence = Timing.RunCoroutine(InteractionRail_Sequence());
                        break;
                    }

                case InteractionSequence.EngageEngine:
                    {
                        _interactionSequence = Timing.RunCoroutine(InteractionEngageEngine_Sequence());
                        break;
                    }

                case InteractionSequence.TakeOff:
                    {
                        _interactionSequence = Timing.RunCoroutine(InteractionLaunch_Sequence());
                        break;
                    }
            }
        }

        /// <summary>
        /// Pilot and aircraft animations start together. The sound follows 0.8 s later, and the
        /// interaction object returns after another 10 s.
        /// </summary>
        private IEnumerator<float> InteractionCheck_Sequence()
        {
            PlayCharacterAnimation(_player1, "Cockpit_Check");
            PlayAircraftAnimation("Cockpit_Check");

            yield return Timing.WaitForSeconds(0.8f);

            AudioManager.GetAudioPlayer().Play2D(_cockpitCheckClip, AudioMixerChannel.FX, AudioPlayMode.Single);

            yield return Timing.WaitForSeconds(10f);

            _cockpitInteraction.SetActive(true);
        }

        /// <summary>
        /// Lights and sound come on at 1 s. The propeller starts at 4.2 s with a 0.3 maximum,
        /// reaching it in about 3 s and then turning 150 degrees per second. The idle engine loop
        /// starts at 15.3 s.
        /// </summary>
        private IEnumerator<float> InteractionStartEngine_Sequence()
        {
            PlayCharacterAnimation(_player1, "Cockpit_StartEngine");
            PlayAircraftAnimation("Cockpit_StartEngine");

            yield return Timing.WaitForSeconds(1);

            AudioManager.GetAudioPlayer().Play2D(_cockpitStartEngineClip, AudioMixerChannel.FX, AudioPlayMode.Single);

            _cockpitLights.SetActive(true);

            yield return Timing.WaitForSeconds(3.2f);

            _maxPropellerSpeed = 0.3f;

            RotatePropellers();

            CameraShakeEffect(0.001f, -1);

            yield return Timing.WaitForSeconds(11.1f);

            _idleEngineAudio.Play();
            _cockpitInteraction.SetActive(true);
        }

        /// <summary>
        /// The low-pass filter on the idle engine is enabled 3.5 s in. The engine hatch starts
        /// closing at 9.6 s, and the interaction returns at 12.1 s.
        /// </summary>
        private IEnumerator<float> InteractionCloseCockpit_Sequence()
        {
            PlayCharacterAnimation(_player1, "Cockpit_Close");
            PlayAircraftAnimation("Cockpit_Close");

            AudioManager.GetAudioPlayer().Play2D(_cockpitCloseClip, AudioMixerChannel.FX, AudioPlayMode.Single);

            yield return Timing.WaitForSeconds(3.5f);

            _idleEngineAudioFilter.enabled = true;

            yield return Timing.WaitForSeconds(6.1f);

            CloseEngineHatch();

            yield return Timing.WaitForSeconds(2.5f);

            _cockpitInteraction.SetActive(true);
        }

        private IEnumerator<float> InteractionRail_Sequence()
        {
            PlayCharacterAnimation(_player1, "Cockpit_Rail");

            yield return Timing.WaitForSeconds(0.5f);

            PlayAircraftAnimation("Cockpit_Rail");
            AudioManager.GetAudioPlayer().Play2D(_cockpitRailClip, AudioMixerChannel.FX, AudioPlayMode.Single);

            yield return Timing.WaitForSeconds(4.5f);

            // Rotates the aircraft rail from its current local rotation to identity over 9 s. The
            // final assignment sets the exact end, because the last loop step stops short of a
            // lerp factor of 1.
            var startingRotation = _aircraftRail.localRotation;
            var endRotation = Quaternion.identity;
            var timer = 0f;
            while (timer < 9f)
            {
                var lerp = timer / 9f;
                _aircraftRail.localRotation = Quaternion.Lerp(startingRotation, endRotation, lerp);
                timer += Time.deltaTime;
                yield return 0f;
            }
            _aircraftRail.localRotation = endRotation;

            yield return Timing.WaitForSeconds(1);

            _cockpitInteraction.SetActive(true);
        }

        /// <summary>
        /// The rail starts rising at once. After 3.5 s the shake and the full propeller target
        /// begin; the idle loop gives way to the throttle clip at 5.5 s and to the throttled loop
        /// at 7.5 s. A 3 s level-out of the aircraft follows.
        /// </summary>
        private IEnumerator<float> InteractionEngageEngine_Sequence()
        {
            PlayCharacterAnimation(_player1, "Cockpit_EngageEngine");
            PlayAircraftAnimation("Cockpit_Throttle");

            RaiseRail();

            yield return Timing.WaitForSeconds(.5f);

            yield return Timing.WaitForSeconds(3f);

            CameraShakeEffect(0.005f, 60f);

            _maxPropellerSpeed = 1;

            yield return Timing.WaitForSeconds(2f);

            _idleEngineAudio.Stop();
            AudioManager.GetAudioPlayer().Play2D(_cockpitThrottleClip, AudioMixerChannel.FX, AudioPlayMode.Single);

            yield return Timing.WaitForSeconds(2);

            _throttledEngineAudio.Play();

            // Same timed lerp as the rail: 3 s to identity, then snapped to the exact value.
            var startingRotation = _aircraft.localRotation;
            var endRotation = Quaternion.identity;
            var timer = 0f;
            while (timer < 3f)
            {
                var lerp = timer / 3f;
                _aircraft.localRotation = Quaternion.Lerp(startingRotation, endRotation, lerp);
                timer += Time.deltaTime;
                yield return 0f;
            }
            _aircraft.localRotation = endRotation;

            _cockpitInteraction.SetActive(true);
        }

        private IEnumerator<float> InteractionLaunch_Sequence()
        {
            // Owners have their maps disabled and one map re-enabled for the launch.
            foreach (var player in PlayerRegistry.AllPlayers)
            {
                if (player.IsOwner)
                {
                    player.Input.DisableMaps();
                    player.Input.SetAndCacheMapsEnabled(true, 9);
                }
            }

            PlayCharacterAnimation(_player1, "Cockpit_Launch");
            PlayAircraftAnimation("Cockpit_Launch");

            PlayTrackInstantly(TrackType.Cockpit_TakeOff);
            AudioManager.GetAudioPlayer().Play2D(_cockpitLaunchClip, AudioMixerChannel.FX, AudioPlayMode.Single);

            yield return Timing.WaitForSeconds(1.5f);

            // Parented under the take-off animation object, the aircraft follows that animation.
            _aircraft.transform.parent = _aircraftTakeOffAnimation.transform;
            float speed = 1f;
            // Clip length divided by speed; at speed 1 it is the clip length. Changing the speed
            // keeps this loop and the clip in step.
            var animationTime = (_aircraftTakeOffAnimation["Aircraft_TakeOff"].length) * (1f / speed);
            _aircraftTakeOffAnimation["Aircraft_TakeOff"].speed = speed;
            _aircraftTakeOffAnimation.Play();
            CameraSpeedEffect(90, 1);
            CameraShakeEffect(0.01f, 60);

            // FlyAircraft starts once, 7 s in, while the take-off animation keeps running. If the
            // clip is 7 s or shorter, the flight does not start here.
            var timer = 0f;
            bool launched = false;
            while (timer < animationTime)
            {
                if (timer > 7f && !launched)
                {
                    launched = true;
                    FlyAircraft();
                }
                timer += Time.deltaTime;
                yield return 0f;
            }

            Timing.KillCoroutines(_interactionSequence);
        }

        public void FlyAircraft()
        {
            _flyingSequence = Timing.RunCoroutine(FlyAircraft_Sequence());
        }

        /// <summary>
        /// The flight lasts 25 s and the shake 28 s. Only the pilot's owner reads input: each frame
        /// the horizontal axis adds to roll, which is held between -10 and 10 degrees. The aircraft
        /// eases towards that roll by deltaTime of the remaining gap each frame. On other peers
        /// roll stays 0.
        /// </summary>
        private IEnumerator<float> FlyAircraft_Sequence()
        {
            CameraSpeedEffect(60, 3);
            float flightTime = 25f;
            float roll = 0f;

            CameraSpeedEffect(60, 3);
            CameraShakeEffect(0.01f, flightTime + 3);

            var timer = 0f;

            while (timer < flightTime)
            {
                if (_player1.IsOwner)
                {
                    var rotateInput = _player1.Input.GetAxis(RewiredAction.Move_Horizontal);
                    roll += rotateInput;
                    roll = Mathf.Clamp(roll, -10, 10);
                }

                _aircraft.localRotation = Quaternion.Lerp(_aircraft.localRotation, Quaternion.Euler(new Vector3(0, 0, -roll)), Time.deltaTime);
                timer += Time.deltaTime;
                yield return 0f;
            }

            CrashAircraft();

            Timing.KillCoroutines(_flyingSequence);
        }

        /// <summary>
        /// Owners are flagged as being in the end-game scene before the crash sequence runs;
        /// Crashed_Sequence clears the flag after the credits appear.
        /// </summary>
        public void CrashAircraft()
        {
            foreach (var player in PlayerRegistry.AllPlayers)
            {
                if (player.IsOwner)
                {
                    player.Movement.IsInEndGameScene = true;
                }
            }

            _crashSequence = Timing.RunCoroutine(CrashAircraft_Sequence());
        }

        private IEnumerator<float> CrashAircraft_Sequence()
        {
            // The black fade and the text screen cover the world swap. Assets load, the ending and
            // crash scenes are set up behind the screen, and then the view fades back in.
            Fader.Instance?.SetFadeColor(Color.black);
            Fader.Instance?.FadeOut(3);

            yield return Timing.WaitForSeconds(1);

            var textScreen = FindObjectOfType<TMPTextScreenViewAdapter>();
            textScreen?.SetHeaderText("AIRCRAFT_TEXT_SCREEN_LABEL_THREE_HOURS_LATER");
            textScreen?.SetSubheaderText("");
            textScreen?.SetTooltipText("");
            textScreen.Show();

            yield return Timing.WaitForSeconds(4);

            yield return _introAssetLoader.Load_Async();

            _introAssetLoader.Jet.SetupEndingScene();

            textScreen.Hide();

            SetupCrashScene();

            Fader.Instance?.FadeIn(0.1f, FadeMode.Solid);

            _throttledEngineAudio.volume = 1f;

            CameraShakeEffect(0.001f, 60);
            
            // Volume falls by 0.1 per second, so from 1 it takes about 10 s to go silent.
            while (_throttledEngineAudio.volume > 0)
            {
                _throttledEngineAudio.volume -= 0.1f * Time.deltaTime;
                yield return 0f;
            }

            yield return Timing.WaitForSeconds(5);

            // Only the master peer whose pilot is locally owned raises the completion event, so
            // only one peer raises it.
            if (Game.Mode.IsMaster() && _player1.IsOwner)
            {
                EventManager.RaiseEvent(new CompletedEndGameEvent());
            }
                
            yield return Timing.WaitForSeconds(15);

            _tightCameraClamp = true;

            yield return Timing.WaitForSeconds(3f);

            _crashPrivateJetTrans.gameObject.SetActive(true);
            float speed = 1f;
            // The impact waits length minus 3 s, because 2 s and 1 s have already passed since
            // Play. With a 6 s clip, the impact lands at 6 s, the clip's end.
            var animationTime = (_crashAnimation["Aircraft_Crash"].length) * (1f / speed);
            _crashAnimation["Aircraft_Crash"].speed = speed;
            _crashAnimation.Play();
            PlayAircraftAnimation("Cockpit_Crash");

            yield return Timing.WaitForSeconds(2f);

            PlayCharacterAnimation(_player1, "Cockpit_Crash");

            yield return Timing.WaitForSeconds(1);

            AudioManager.GetAudioPlayer().Play2D(_cockpitCrashClip, AudioMixerChannel.FX, AudioPlayMode.Single);
            PlayTrackInstantly(TrackType.Cockpit_Crash);

            yield return Timing.WaitForSeconds(animationTime - 3f);

            CameraSpeedEffect(90, 0.1f);
            _crashImpact.SetActive(true);
            _throttledEngineAudio.Stop();

            yield return Timing.WaitForSeconds(0.1f);

            // Loosened 0.1 s after the impact, together with hiding the impact object.
            _tightCameraClamp = false;

            _crashImpact.SetActive(false);

            // Waits for the jet's ending sequence before starting the video and credits. It then
            // hides the intro assets and stops the looping propeller and clamp coroutines.
            yield return _introAssetLoader.Jet.EndingSequence();

            Crashed();

            _introAssetLoader.IntroAssets.SetActive(false);

            Timing.KillCoroutines(_rotatePropeller);
            Timing.KillCoroutines(_clampCamera);
            Timing.KillCoroutines(_crashSequence);
        }

        private void Crashed()
        {
            Timing.RunCoroutine(Crashed_Sequence());
        }

        /// <summary>
        /// Shows the video for 12 s, fades to black over 7 s, then shows the credits; the end-game
        /// flag set in CrashAircraft is then cleared for owners.
        /// </summary>
        private IEnumerator<float> Crashed_Sequence()
        {
            var video = FindObjectOfType<UVideoScreenViewAdapter>();
            video?.Show();

            yield return Timing.WaitForSeconds(12f);

            yield return Fader.Instance.FadeOut_Async(7);

            video?.Hide();

            FindObjectOfType<EndGameCreditsController>().Show();

            foreach (var player in PlayerRegistry.AllPlayers)
            {
                if (player.IsOwner)
                {
                    player.Movement.IsInEndGameScene = false;
                }
            }
        }

        /// <summary>
        /// Moves this object's grandparent to the scene root, then disables the world, the ocean
        /// and the terrain impostor object. The aircraft is moved under the crash transform with
        /// zero local offset and rotation.
        /// </summary>
        private void SetupCrashScene()
        {
            transform.parent.transform.parent = null;

            Singleton<StrandedWorld>.Instance?.gameObject.SetActive(false);
            Ceto.Ocean.Instance.gameObject.SetActive(false);
            GameObject.Find("Manager - Terrain Impostors").SetActive(false);

            // The clock is set to 21 with events, unlike the earlier write at 16, which raised
            // none.
            GameTime.Instance.MilitaryTime = 21;
            ClearWeatherEvents();
            EventManager.RaiseEvent(new EndGameSequenceEvent());

            _crashAnimation.gameObject.SetActive(true);
            _crashAircraftTrans.gameObject.SetActive(true);
            _aircraft.transform.parent = _crashAircraftTrans;
            _aircraft.localPosition = Vector3.zero;
            _aircraft.localRotation = Quaternion.identity;
        }

        private void RotatePropellers()
        {
            _rotatePropeller = Timing.RunCoroutine(RotatePropeller());
        }

        /// <summary>
        /// Speed only rises, by 0.1 per second, until it reaches the current maximum. Each frame
        /// the propeller turns 500 * speed * deltaTime degrees, so at speed 1 it spins 500 degrees
        /// per second. Runs until its handle is killed.
        /// </summary>
        private IEnumerator<float> RotatePropeller()
        {
            while (true)
            {
                if (_curPropellerSpeed < _maxPropellerSpeed)
                {
                    _curPropellerSpeed += 0.1f * Time.deltaTime;
                }

                var degreesPerSecond = 500f * _curPropellerSpeed * Time.deltaTime;
                _propeller.transform.Rotate(0, 0, -degreesPerSecond);

                yield return 0f;
            }
        }

        /// <summary>
        /// Clears the camera targets first so the clamp acts on free look, then starts the
        /// per-frame clamp for both players.
        /// </summary>
        private void ClampCameras()
        {
            _player1.PlayerCamera.CameraMovement.ResetCameraTarget();

            if(_player2 != null)
            {
                _player2.PlayerCamera.CameraMovement.ResetCameraTarget();
            }
            
            _clampCamera = Timing.RunCoroutine(ClampCameraUpdate());
        }

        /// <summary>
        /// Checks the passenger every frame, so a disconnect during the clamp stops only that
        /// player's clamp.
        /// </summary>
        private IEnumerator<float> ClampCameraUpdate()
        {
            while (true)
            {
                ClampCamera(_player1, _player1.Character.CharacterFirstPerson.CameraRigPosition);

                if (_player2 != null)
                {
                    ClampCamera(_player2, _player2.Character.CharacterFirstPerson.CameraRigPosition);
                }

                yield return 0f;
            }
        }

        private void ClampCamera(IPlayer player, Transform target)
        {
            if (_tightCameraClamp)
            {
                //Player is static on character, allow no horizontal or vertical camera movement
                player.PlayerCamera.MouseLook.ClampViewToPosUpdate(target.forward, 10, 10, true);
            }
            else
            {
                //Player is static in cockpit, allow a little horizontal and vertical camera movement
                player.PlayerCamera.MouseLook.ClampViewToPosUpdate(target.forward, 60, 45, false);
            }
        }

        private void ActivateParts()
        {
            _enginePart.SetActive(true);
            _propellerPart.SetActive(true);
        }

        /// <summary>
        /// Hides the trolley and tweens the hatch's z angle to 0 over 3 s with cubic easing;
        /// RotateEngineHatch applies each value.
        /// </summary>
        private void CloseEngineHatch()
        {
            _trolley.SetActive(false);

            var localRotation = _engingeHatch.localRotation;
            var startingRotation = localRotation.z;
            var endRotation = 0f;
            LeanTween.value(gameObject, RotateEngineHatch, startingRotation, endRotation, 3f).setEase(LeanTweenType.easeInOutCubic);
        }

        /// <summary>
        /// Keeps the current x and y Euler angles and replaces only z on each tween update.
        /// </summary>
        private void RotateEngineHatch(float rotation)
        {
            var localRotation = _engingeHatch.localEulerAngles;
            
            _engingeHatch.localRotation = Quaternion.Euler(localRotation.x, localRotation.y, rotation);
        }

        /// <summary>
        /// Both fuel hatches take the first hatch's starting value and tween their x angle to 0
        /// over 1 s with cubic easing.
        /// </summary>
        private void CloseFuelHatches()
        {
            var localRotation = _fuelHatch1.localRotation;
            var startingRotation = localRotation.x;
            var endRotation = 0f;
            LeanTween.value(gameObject, RotateFuelHatch, startingRotation, endRotation, 1f).setEase(LeanTweenType.easeInOutCubic);
        }

        private void RotateFuelHatch(float rotation)
        {
            var localRotation_1 = _fuelHatch1.localEulerAngles;
            var localRotation_2 = _fuelHatch2.localEulerAngles;

            _fuelHatch1.localRotation = Quaternion.Euler(rotation, localRotation_1.y, localRotation_1.z);
            _fuelHatch2.localRotation = Quaternion.Euler(rotation, localRotation_2.y, localRotation_2.z);
        }

        /// <summary>
        /// Tilts the rail from 0 to 5 degrees around x over 2 s with cubic easing.
        /// </summary>
        private void RaiseRail()
        {
            var startingRotation = 0f;
            var endRotation = 5f;
            LeanTween.value(gameObject, RotateRail, startingRotation, endRotation, 2f).setEase(LeanTweenType.easeInOutCubic);
        }

        private void RotateRail(float rotation)
        {
            _rail.localRotation = Quaternion.Euler(rotation, 0, 0);
        }

        /// <summary>
        /// Puts the cockpit in the state the interaction steps would leave: lights, throttled
        /// engine, propeller maximum 2, closed hatch, parts, level rail and aircraft, and raised
        /// rail. It then starts the take-off step and stops the cockpit entry sequence.
        /// </summary>
        private void SkipToLaunch()
        {
            _player1.Character.PlayingEventAnimation = true;

            SetPlayer2();

            _throttledEngineAudio.Play();
            _cockpitLights.SetActive(true);

            SetCharacterPosition(_player1, _cockpitOperatingPosition);

            _player1.Character.transform.parent = _cockpitOperatingPosition;
            _player1.Character.transform.localPosition = Vector3.zero;

            _maxPropellerSpeed = 2;
            RotatePropellers();
            CloseEngineHatch();
            ActivateParts();

            _aircraftRail.localRotation = Quaternion.identity;
            _aircraft.localRotation = Quaternion.identity;

            RaiseRail();
            InteractionCheck(InteractionSequence.TakeOff);

            Timing.KillCoroutines(_enterCockpitSequence);
        }

        /// <summary>
        /// The three track methods differ only in the event type posted with the track.
        /// </summary>
        public void PlayTrackInstantly(TrackType track)
        {
            EventManager.RaiseEvent(new TrackEvent(track, TrackEventType.Play_Instantly));
        }

        public void PlayTrack(TrackType track)
        {
            EventManager.RaiseEvent(new TrackEvent(track, TrackEventType.Play));
        }

        public void StopTrack(TrackType track)
        {
            EventManager.RaiseEvent(new TrackEvent(track, TrackEventType.Stop));
        }

        /// <summary>
        /// Clears only while a weather event is active; a missing storm instance is skipped.
        /// </summary>
        private void ClearWeatherEvents()
        {
            if (AtmosphereStorm.Instance?.CurrentWeatherEvent != null)
            {
                AtmosphereStorm.Instance.ClearWeatherEvent();
            }
        }

        /// <summary>
        /// Writes the hangar flag under two keys with the same value; Load reads only
        /// EnteredHangar.
        /// </summary>
        public JObject Save()
        {
            var data = new JObject();

            data.AddField("Entered", _enteredHangar);
            data.AddField("EnteredHangar", _enteredHangar);
            data.AddField("Completed", _completed);

            return data;
        }

        /// <summary>
        /// EnteredHangar is optional and stays unchanged when absent. When completed, the parts,
        /// fuel hatches and station are restored as in ObjectivesCompleted_Sequence, without its
        /// sounds, speech or the ObjectivesComplete event.
        /// </summary>
        public void Load(JObject data)
        {
            if (data.GetField("EnteredHangar") != null)
            {
                _enteredHangar = data.GetField("EnteredHangar").GetValue<bool>();
            }

            _completed = data.GetField("Completed").GetValue<bool>();

            if (_completed)
            {
                ActivateParts();
                CloseFuelHatches();
                _aircraftStation.SetActive(true);
            }
        }
        
        /// <summary>
        /// Network message that carries this component as a replicated reference. OnPeer runs
        /// EnterCockpit on the receiving peer.
        /// </summary>
        public class ReplicateEnterCockpit : MultiplayerMessage
        {
            [Replicate]
            public AircraftVFX aircraftVFX;

            public override void OnPeer()
            {
                aircraftVFX.EnterCockpit();
            }
        }
    }
}

/*
 * Runs the campfire-lighting minigame: the player presses the left and right buttons in turn to
 * build energy, and the fire ignites once energy reaches 100. Interacter_RequestGameActions offers
 * the action for an unlit campfire while kindling is held; FireLighting_GameAction checks for fuel
 * and calls ReplicatedStartLighting, which posts a message so every peer runs Lighting_Sequence.
 * The owner reads input and posts each success, failure and cancel along with its energy value;
 * other peers queue these in _replicatedMessages and replay them in order inside their own loop.
 * Energy decays every frame and drives the particle rates and the light's flicker.
 */
using System;
using System.Collections.Generic;
using Prinelix.Language;
using Prinelix.UI;
using Prinelix.Utilities;
using Renmelia;
using MEC;
using Zentania;
using Zentania.Input;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class FireLighter : MonoBehaviour, IGameInputHandler, INeedPlayerComponent
    {
        const int ATTEMPTS_REQUIRED = 6;
        /// <summary>
        /// Ignition threshold, and also the divisor for the progress fraction.
        /// </summary>
        const float TOTAL_ENERGY_REQUIRED = 100;
        /// <summary>
        /// Base gain per correct press; the physical skill value is added on top.
        /// </summary>
        const float ENERGY_PER_PRESS = 3;
        /// <summary>
        /// Applied every frame before input is read, and clamped at zero.
        /// </summary>
        const float DECAY_PER_SEC = 7.5f;
        const string FIRE_IDLE = "LIGHT_FIRE_IDLE";
        const string FIRE_LEFT = "LIGHT_FIRE_LEFT";
        const string FIRE_RIGHT = "LIGHT_FIRE_RIGHT";
        const string FIRE_FAIL = "LIGHT_FIRE_FAIL";
        const string STICK_LIGHT_LEFT = "STICK_LIGHT_LEFT";
        const string STICK_LIGHT_RIGHT = "STICK_LIGHT_RIGHT";

        [SerializeField] Light _pointLight;
        [SerializeField] ParticleSystem _emberParticles;
        [SerializeField] ParticleSystem _smokeParticles;
        [SerializeField] AudioClip[] _rubbingAudioClips;
        [SerializeField] AudioClip _failedAudioClip;
        [SerializeField] AudioClip _failedFemaleAudioClip;
        /// <summary>
        /// Game action offered to the interacter for an unlit campfire.
        /// </summary>
        [SerializeField] SceneGameAction _action;

        IPlayer _player;
        IGameInputController _controller;
        bool _isLightingFire;
        CoroutineHandle _fireSequence;
        bool _inputLeftButton;
        bool _inputRightButton;
        bool _inputForceStopButton;
        Construction_CAMPFIRE _fire;
        CoroutineHandle _animHandle;
        AudioActorHandle _audioHandle;
        bool _inputLeft;
        Animation _proxyAnim;
        /// <summary>
        /// Written by the owner's loop; on other peers each replayed message overwrites it with the
        /// sender's value.
        /// </summary>
        float _energy;
        /// <summary>
        /// Filled by FireLighterMessage.OnPeer and drained in order by a non-owner's loop; cleared
        /// at the start of each sequence.
        /// </summary>
        Queue<FireLighterMessage> _replicatedMessages = new Queue<FireLighterMessage>();

        /// <summary>
        /// Raised only on the owner: true when lighting starts, false when it ends.
        /// </summary>
        public event Action<bool> ToggleFiring;
        protected virtual void OnToggleFiring(bool firing)
        {
            ToggleFiring?.Invoke(firing);
        }

        /// <summary>
        /// Raised on the owner every loop frame with energy divided by 100; energy 45 gives 0.45.
        /// </summary>
        public event Action<float> EnergyPercentUpdated;
        protected virtual void OnEnergyPercentUpdated(float energy)
        {
            EnergyPercentUpdated?.Invoke(energy);
        }

        IPlayer INeedPlayerComponent.Player => _player;

        public bool IsLightingFire => _isLightingFire;

        public void Initialize(IGameInputController controller)
        {
            _controller = controller;
            // Unsubscribed in OnDestroy.
            _controller.Interacter.RequestGameActions += Interacter_RequestGameActions;
        }

        public void SetPlayer(IPlayer player)
        {
            _player = player;
        }

        void OnDestroy()
        {
            // A controller that is null or destroyed has nothing to unsubscribe from.
            if (_controller.IsNullOrDestroyed())
                return;
            _controller.Interacter.RequestGameActions -= Interacter_RequestGameActions;
        }

        /// <summary>
        /// Offers the action only for a campfire that is not burning, and only while the held
        /// item's interactive type is kindling.
        /// </summary>
        void Interacter_RequestGameActions(Interacter sender, IBase obj)
        {
            if (obj.IsNullOrDestroyed())
                return;
            var fire = obj.gameObject.GetComponent<Construction_CAMPFIRE>();
            if (fire != null && !fire.IsBurning)
            {
                IPickupable item = _player.Holder.CurrentObject;
                if (!item.IsNullOrDestroyed() && item.CraftingType.InteractiveType == InteractiveType.TOOLS_KINDLING)
                    sender.AddGameAction(_action);
            }
        }

        /// <summary>
        /// Left empty; input is read inside the sequence through GetInput.
        /// </summary>
        public void CheckInput()
        {
        }

        /// <summary>
        /// The player must be grounded, and the fire needs fuel left, or a notification is posted
        /// instead.
        /// </summary>
        public void FireLighting_GameAction(IBase obj)
        {
            if (!_player.Movement.grounded)
                return;

            var fire = obj.gameObject.GetComponent<Construction_CAMPFIRE>();
            if (fire != null)
            {
                if (fire.FuelHours > 0)
                    ReplicatedStartLighting(fire);
                else
                    LocalizedNotification.Post(_player, NotificationPriority.Immediate, 4, "FIRE_LIGHTER_NTF_OUT_OF_FUEL_DESC");
            }
        }

        /// <summary>
        /// Marks the fire as in use until the sequence ends, then runs the sequence on the Timing
        /// scheduler.
        /// </summary>
        void StartLighting(Construction_CAMPFIRE fire)
        {
            _fire = fire;
            _fire.IsOnUsing = true;
            Timing.RunCoroutine(Lighting_Sequence());
        }

        /// <summary>
        /// GetButtonDown counts each press once; CANCEL, JUMP and CHARACTER_EXIT_OBJECT each
        /// cancel.
        /// </summary>
        void GetInput()
        {
            _inputLeftButton = _player.Input.GetButtonDown(Zentania.Input.GameAction.FIRE_ROD_LIGHT_LEFT);
            _inputRightButton = _player.Input.GetButtonDown(Zentania.Input.GameAction.FIRE_ROD_LIGHT_RIGHT);
            _inputForceStopButton = _player.Input.GetButtonDown(Zentania.Input.GameAction.CANCEL) || _player.Input.GetButtonDown(Zentania.Input.GameAction.JUMP) || _player.Input.GetButtonDown(Zentania.Input.GameAction.CHARACTER_EXIT_OBJECT);
        }

        /// <summary>
        /// The clip follows Gender 0 or not; the failure grants physical experience, and the 1
        /// second wait pauses the calling loop, decay included.
        /// </summary>
        IEnumerator<float> FailMove_Sequence()
        {
            var failedClip = _player.Gender == 0 ? _failedAudioClip : _failedFemaleAudioClip;
            _audioHandle = AudioManager.GetAudioPlayer().Play3D(failedClip, transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Far, AudioPlayMode.Single);
            _animHandle = _player.Character.PlayAnimation(FIRE_FAIL);
            _player.PlayerSkills.ReplicatedAddPhysical(PlayerSkills.ExpSource.CAMPFIRE_FAIL);
            yield return Timing.WaitForSeconds(1);
        }

        /// <summary>
        /// Flips _inputLeft so the next press needs the other button, then yields a single frame.
        /// </summary>
        IEnumerator<float> SuccessMove_Sequence()
        {
            _audioHandle = AudioManager.GetAudioPlayer().Play3D(_rubbingAudioClips, transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Far, AudioPlayMode.Single);
            _animHandle = _player.Character.PlayAnimation(_inputLeft ? FIRE_LEFT : FIRE_RIGHT);
            _proxyAnim.Play(_inputLeft ? STICK_LIGHT_LEFT : STICK_LIGHT_RIGHT);
            _inputLeft = !_inputLeft;
            yield return 0;
        }

        IEnumerator<float> Lighting_Sequence()
        {
            _replicatedMessages.Clear();
            _isLightingFire = true;

            // Owner-only setup: takes the input handler, swaps to the FireLighting maps, hides the
            // cursor, aligns the camera and suspends the UI; all of it is undone after the loop.
            if (_player.IsOwner)
            {
                _controller.CurrentHandler = this;
                _player.Input.SetAndCacheMapsEnabled(false);
                _player.Input.SetAndCacheMapsEnabled(true, GameRewiredMapCategory.FireLighting);
                _player.Input.SetCursorEnabled(false);
                _player.PlayerCamera.CameraMovement.SetRotation(_player.Character.CameraRigTransform);
                _player.PlayerUI.Suspend(true);
            }

            _player.Character.HideCurrentItem();

            // The kindling proxy is shown, and its Animation plays the stick clips.
            var proxy = _player.Holder.Proxies.GetProxy(new CraftingType(AttributeType.None, InteractiveType.TOOLS_KINDLING));
            proxy.SetActive(true);
            _proxyAnim = proxy.GetComponent<Animation>();

            _player.Character.SetBool("starting_fire", true);
            // Waits one frame after setting the animator bool before playing the idle clip.
            yield return 0;

            _player.Character.PlayAnimation(FIRE_IDLE);

            PlatformLocalizedText platformLocalizedText = new PlatformLocalizedText();
            platformLocalizedText.SetPlayer(_player.Id);
            platformLocalizedText.SetTerm("FIRE_LIGHTER_NTF_PRESS_TO_LIGHT");
            platformLocalizedText.SetActions(new int[] { Zentania.Input.GameAction.FIRE_ROD_LIGHT_LEFT, Zentania.Input.GameAction.FIRE_ROD_LIGHT_RIGHT });
            LocalizedNotification.Post(_player, NotificationPriority.Immediate, 8, platformLocalizedText, false);

            bool completed = false;
            bool forceStop = false;
            // Per-attempt state is reset, and the left button is always required first.
            _inputForceStopButton = false;
            _inputLeft = true;
            _energy = 0;

            if (_player.IsOwner)
                OnToggleFiring(true);

            // Handles are reset so the final wait and Stop act only on this attempt's animation
            // and sound.
            _animHandle = default(CoroutineHandle);
            _audioHandle = default(AudioActorHandle);

            // Setting rateOverTime on these module values changes the particle systems' emission.
            ParticleSystem.EmissionModule ep = _emberParticles.emission;
            ParticleSystem.EmissionModule sp = _smokeParticles.emission;

            _emberParticles.Clear();
            if (!_emberParticles.isPlaying)
                _emberParticles.Play();
            _smokeParticles.Clear();
            if (!_smokeParticles.isPlaying)
                _smokeParticles.Play();

            // Owner only: if the player stands more than 1.5 units from the fire horizontally,
            // they are moved onto the line toward it, 1 unit away and 0.9 above the fire; from 3
            // units away that is a 2-unit step.
            if (!_fire.IsNullOrDestroyed() && _player.IsOwner)
            {
                // move towards fire
                Vector3 dir = _fire.transform.position - _player.transform.position;
                dir.y = 0;
                float distance = dir.magnitude;
                Vector3 pos = _player.transform.position + (dir.normalized * (distance - 1));
                pos.y = _fire.transform.position.y + .9f;

                if (distance > 1.5f)
                    _player.transform.position = pos;
            }

            // A failure is planned when the random roll exceeds the physical percentage; it
            // triggers once energy reaches failAtEnergy, an integer from 30 to 69.
            float physicalLevelValue = _player.PlayerSkills.PhysicalPercentage;
            int numberOfFails = 0;
            float willFailPercentValue = UnityEngine.Random.value;
            float failAtEnergy = UnityEngine.Random.Range(30, 70);
            bool willFail = willFailPercentValue > physicalLevelValue;

            while (!completed && !forceStop)
            {
                // At 60 fps this removes 0.125 per frame.
                _energy -= Time.deltaTime * DECAY_PER_SEC;
                if (_energy < 0)
                    _energy = 0;
                float noise;
                float alpha;
                if (_player.IsOwner)
                {
                    GetInput();
                    // Only the expected button counts; a wrong press is ignored and doesn't flip
                    // the side.
                    if ((_inputLeftButton && _inputLeft) || (_inputRightButton && !_inputLeft))
                    {
                        // Failures happen only on Hard difficulty. Energy drops to 20 and the roll
                        // is redone with the skill clamped to at least 0.2, so the fail chance is
                        // at most 80%; once five failures have happened, willFail stays false.
                        if (PlayerUtilities.GetServerGameDifficulty() == EGameDifficultyMode.Hard & willFail && _energy >= failAtEnergy)
                        {
                            _energy = 20;
                            numberOfFails++;
                            _player.SetVibration(0, .5f, .15f);
                            willFailPercentValue = UnityEngine.Random.value;
                            failAtEnergy = UnityEngine.Random.Range(30, 70);
                            physicalLevelValue = Mathf.Clamp(_player.PlayerSkills.PhysicalPercentage, 0.2f, 1f);
                            willFail = willFailPercentValue > physicalLevelValue && numberOfFails < 5;
                            yield return Timing.WaitUntilDone(ReplicatedFailMove_Sequence());
                        }
                        else
                        {
                            // With physical 0.5 each press adds 3.5, so about 29 presses reach 100
                            // if decay is ignored.
                            _energy += ENERGY_PER_PRESS + physicalLevelValue;
                            yield return Timing.WaitUntilDone(ReplicatedSuccessMove_Sequence());
                        }
                    }
                    // The cancel is posted with the current energy; the owner acts on the same
                    // flag below.
                    if (_inputForceStopButton)
                        new ReplicateInputForceStop { Player = _player, Energy = _energy }.Post();
                    OnEnergyPercentUpdated(_energy / TOTAL_ENERGY_REQUIRED);
                }
                else
                {
                    // Drains every queued message this frame, waiting for each message's animation
                    // sequence before running the next.
                    while (_replicatedMessages.Count > 0)
                        yield return Timing.WaitUntilDone(_replicatedMessages.Dequeue().Execute());
                }
                // Emission equals energy capped at 50; the light flickers between 0 and energy
                // times 0.03 by Perlin noise, up to 1.5 at energy 50.
                ep.rateOverTime = Mathf.Clamp(_energy, 0, 50);
                sp.rateOverTime = Mathf.Clamp(_energy, 0, 50);
                noise = Mathf.PerlinNoise(5f, Time.time * 5.0f);
                alpha = _energy * 0.03f;
                _pointLight.intensity = Mathf.Lerp(0.0f, alpha, noise);
                // A cancel or a knockout ends the attempt without igniting and frees the fire;
                // knockout is checked on every peer.
                if (_inputForceStopButton || _player.Statistics.KnockedOut)
                {
                    _fire.IsOnUsing = false;
                    forceStop = true;
                    _isLightingFire = false;
                    AudioManager.GetAudioPlayer().Stop(_audioHandle);
                    _proxyAnim[STICK_LIGHT_LEFT].normalizedTime = 0;
                    _proxyAnim[STICK_LIGHT_RIGHT].normalizedTime = 0;
                    _player.Character.SetBool("starting_fire", false);
                }
                else if (_energy >= TOTAL_ENERGY_REQUIRED)
                {
                    _player.SetVibration(0, .3f, .1f);
                    _fire.Ignite(_player);
                    _player.PlayerSkills.ReplicatedAddPhysical(PlayerSkills.ExpSource.CAMPFIRE_LIGHT);
                    completed = true;
                    _fire.IsOnUsing = false;
                    _fire = null;
                }
                yield return 0;
            }
            // Only a completed attempt waits for the last animation to finish; a cancelled one
            // cleans up at once.
            if (completed)
                while (_animHandle.IsRunning)
                    yield return 0;
            _animHandle.IsRunning = false;
            AudioManager.GetAudioPlayer().Stop(_audioHandle);
            proxy.SetActive(false);
            // Owner restores input, UI and handler, and resets the raycaster.
            if (_player.IsOwner)
            {
                OnToggleFiring(false);
                _player.Input.SetAndCacheMapsEnabled(true);
                _player.Input.SetAndCacheMapsEnabled(false, GameRewiredMapCategory.FireLighting);
                _player.PlayerUI.Suspend(false);
                _controller.CurrentHandler = null;
                _controller.Raycaster.Reset();
            }
            _player.Character.ShowCurrentItem();

            _isLightingFire = false;
            _player.Character.SetBool("starting_fire", false);
        }

        /// <summary>
        /// Posts before starting locally; peers receive it through ReplicateStartLighting.
        /// </summary>
        void ReplicatedStartLighting(Construction_CAMPFIRE fire)
        {
            if (Game.Mode.IsMultiplayer())
                new ReplicateStartLighting { Player = _player, Fire = fire }.Post();
            StartLighting(fire);
        }

        /// <summary>
        /// Posts the energy after the gain, then returns the local sequence, so peers set the same
        /// energy before playing it.
        /// </summary>
        IEnumerator<float> ReplicatedSuccessMove_Sequence()
        {
            if (Game.Mode.IsMultiplayer())
                new ReplicateSequence { Player = _player, Energy = _energy, Success = true }.Post();
            return SuccessMove_Sequence();
        }

        /// <summary>
        /// Posts the energy after it was set to 20.
        /// </summary>
        IEnumerator<float> ReplicatedFailMove_Sequence()
        {
            if (Game.Mode.IsMultiplayer())
                new ReplicateSequence { Player = _player, Energy = _energy, Success = false }.Post();
            return FailMove_Sequence();
        }

        /// <summary>
        /// On peers, starts lighting on the sending player's lighter.
        /// </summary>
        class ReplicateStartLighting : MultiplayerMessage
        {
            [Replicate] public IPlayer Player;
            [Replicate] public Construction_CAMPFIRE Fire;

            public override void OnPeer()
            {
                Player.Lighter.StartLighting(Fire);
            }
        }

        /// <summary>
        /// OnPeer only enqueues the message; Execute runs later, inside the receiving peer's loop,
        /// and messages queued while no sequence runs are cleared when the next one starts.
        /// </summary>
        abstract class FireLighterMessage : MultiplayerMessage
        {
            [Replicate] public IPlayer Player;
            [Replicate] public float Energy;

            public abstract IEnumerator<float> Execute();

            public override void OnPeer()
            {
                Player.Lighter._replicatedMessages.Enqueue(this);
            }
        }

        class ReplicateSequence : FireLighterMessage
        {
            [Replicate] public bool Success;

            public override IEnumerator<float> Execute()
            {
                // The sender's energy is applied before the move plays.
                Player.Lighter._energy = Energy;
                return Success ?
                    Player.Lighter.SuccessMove_Sequence()
                    : Player.Lighter.FailMove_Sequence();
            }
        }

        class ReplicateInputForceStop : FireLighterMessage
        {
            /// <summary>
            /// Sets the flag that the loop checks after the queue is drained.
            /// </summary>
            public override IEnumerator<float> Execute()
            {
                Player.Lighter._inputForceStopButton = true;
                yield return 0;
            }
        }
    }
}

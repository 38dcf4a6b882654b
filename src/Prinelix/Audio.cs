/*
 * Plays the player's movement and breathing sounds, choosing the male or female clip set from the
 * player's gender each time a sound plays. SetPlayer subscribes to movement and statistics events
 * and hands the movement to the footstep component. Initialize reads the gender, so SetPlayer must
 * come first; it starts one persistent 3D drowning source at zero volume. Dive, resurface and
 * oxygen events then play, pause and fade that source. OnDestroy unsubscribes and stops it.
 */
using Prinelix;
using Prinelix.Utilities;
using UnityEngine;
using static AudioManager;

namespace Prinelix
{
    public class Audio : MonoBehaviour, INeedPlayerComponent, IIdleUntilInitialized
    {
        [SerializeField]
        private Footstep _footstep;

        [SerializeField]
        private AudioClip[] _climbLedge;

        [SerializeField]
        private AudioClip[] _jump;

        [SerializeField]
        private AudioClip[] _landGround;

        [SerializeField]
        private AudioClip[] _landWater;

        [SerializeField]
        private AudioClip[] _airGaspQuick;

        [SerializeField]
        private AudioClip[] _airGaspLight;

        [SerializeField]
        private AudioClip[] _airGaspMed;

        [SerializeField]
        private AudioClip[] _airGaspHeavy;

        [SerializeField]
        private AudioClip _heavyBreathingClip;

        [SerializeField]
        private AudioClip _drowningClip;

        [SerializeField]
        private AudioClip[] _climbLedgeFemale;

        [SerializeField]
        private AudioClip[] _jumpFemale;

        [SerializeField]
        private AudioClip[] _landGroundFemale;

        [SerializeField]
        private AudioClip[] _landWaterFemale;

        [SerializeField]
        private AudioClip[] _airGaspQuickFemale;

        [SerializeField]
        private AudioClip[] _airGaspLightFemale;

        [SerializeField]
        private AudioClip[] _airGaspMedFemale;

        [SerializeField]
        private AudioClip[] _airGaspHeavyFemale;

        [SerializeField]
        private AudioClip _heavyBreathingClipFemale;

        [SerializeField]
        private AudioClip _drowningClipFemale;

        private IPlayer _player;
        /// <summary>
        /// Handle to the persistent drowning sound; the handlers compare it with
        /// AudioActorHandle.Empty to tell whether the source is live.
        /// </summary>
        private AudioActorHandle _drowningSourceHandle;
        private IAudioSource _drowningSource;
        private bool _initialized;

        public Footstep Footstep => this._footstep;

        public IPlayer Player => _player;

        public bool IsInitialized => _initialized;

        public void SetPlayer(IPlayer player)
        {
            _player = player;

            _player.Movement.ClimbedLedge += PlayerMovement_ClimbedLedge;
            _player.Movement.Jumped += PlayerMovement_Jumped;
            _player.Movement.Landed += PlayerMovement_Landed;
            _player.Statistics.Dived += PlayerStatistics_Dived;
            _player.Statistics.Resurfaced += PlayerStatistics_Resurfaced;
            _player.Statistics.OxygenUpdated += PlayerStatistics_OxygenUpdated;

            // Footstep reads this movement to choose surface sounds; until it is set, PlayFootstep
            // returns at once.
            _footstep.PlayerMovement = _player.Movement;
        }

        public void Initialize()
        {
            // Repeated calls return here, so only one drowning source is ever created.
            if (_initialized)
                return;

            _initialized = true;

            // Gender is read once here, so this clip does not follow later gender changes; the
            // source is attached to the transform and so moves with the player.
            _drowningSourceHandle = AudioManager.GetAudioPlayer().Play3D(
                _player.Gender == StrandedGender.Male ?_drowningClip : _drowningClipFemale,
                transform,
                AudioMixerChannel.FX,
                AudioRollOffDistance.VeryNear,
                AudioPlayMode.Persistent);

            _drowningSource = AudioManager.GetAudioPlayer().GetAudioSource(_drowningSourceHandle);
            // Starts silent; OxygenUpdated raises the volume once oxygen drops below 0.5.
            _drowningSource.Volume = 0f;
        }

        private void OnDestroy()
        {
            if (_player != null)
            {
                _player.Movement.ClimbedLedge -= PlayerMovement_ClimbedLedge;
                _player.Movement.Jumped -= PlayerMovement_Jumped;
                _player.Movement.Landed -= PlayerMovement_Landed;
                _player.Statistics.Dived -= PlayerStatistics_Dived;
                _player.Statistics.Resurfaced -= PlayerStatistics_Resurfaced;
                _player.Statistics.OxygenUpdated -= PlayerStatistics_OxygenUpdated;
            }

            AudioManager.GetAudioPlayer().Stop(_drowningSourceHandle);
            // Once the handle is Empty, the dive, resurface and oxygen handlers leave the source
            // alone.
            _drowningSourceHandle = AudioActorHandle.Empty;
        }

        private void PlayerMovement_ClimbedLedge()
        {
            PlaySoundRange(_player.Gender == StrandedGender.Male ? _climbLedge : _climbLedgeFemale);
        }

        private void PlayerMovement_Jumped()
        {
            PlaySoundRange(_player.Gender == StrandedGender.Male ? _jump : _jumpFemale);
        }

        private void PlayerMovement_Landed(LandType land)
        {
            switch (land)
            {
                case LandType.Ground:
                    PlaySoundRange(_player.Gender == StrandedGender.Male ? _landGround : _landGroundFemale);
                    break;
                // Any land type other than Ground, including values not listed, plays the water
                // landing set.
                case LandType.Water:
                default:
                    PlaySoundRange(_player.Gender == StrandedGender.Male ? _landWater : _landWaterFemale);
                    break;
            }
        }

        private void PlayerStatistics_Dived()
        {
            if (_drowningSourceHandle != AudioActorHandle.Empty)
            {
                // The volume is reset to zero on each dive, so the sound comes only from later
                // oxygen updates.
                _drowningSource.Volume = 0f;
                _drowningSource.Play();
            }
        }

        private void PlayerStatistics_Resurfaced(float underwaterTime)
        {
            if (_drowningSourceHandle != AudioActorHandle.Empty)
            {
                _drowningSource.Volume = 0f;
                _drowningSource.Pause();
            }

            // Thresholds are strict and are checked from the largest down. For example, 25 s gives
            // heavy, 15 s gives medium, 11 s gives light and 5 s gives quick. Exactly 12 s gives
            // light, and 2 s or less plays no gasp.
            if (underwaterTime > 20f)
            {
                PlaySoundRange(_player.Gender == StrandedGender.Male ? _airGaspHeavy : _airGaspHeavyFemale);
            }
            else if (underwaterTime > 12f)
            {
                PlaySoundRange(_player.Gender == StrandedGender.Male ? _airGaspMed : _airGaspMedFemale);
            }
            else if (underwaterTime > 10f)
            {
                PlaySoundRange(_player.Gender == StrandedGender.Male ? _airGaspLight : _airGaspLightFemale);
            }
            else if (underwaterTime > 2f)
            {
                PlaySoundRange(_player.Gender == StrandedGender.Male ? _airGaspQuick : _airGaspQuickFemale);
            }
        }

        private void PlayerStatistics_OxygenUpdated(float oxygen)
        {
            if (_drowningSourceHandle != AudioActorHandle.Empty)
            {
                // Below half oxygen the volume is one minus an eased value of oxygen normalized
                // over 0 to 0.5; at 0.5 or above the source is muted.
                float volume = 1f - Easing.EaseOut(oxygen.Normalize(0f, 0.5f), EasingType.Quadratic);
                _drowningSource.Volume = oxygen < 0.5f ? volume : 0f;
            }
        }

        public void PlaySound(AudioClip clip)
        {
            // Plays at the current world position rather than attached to the transform, unlike
            // the drowning source.
            AudioManager.GetAudioPlayer().Play3D(clip, transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Near, AudioPlayMode.Single);
        }

        public void PlaySoundRange(AudioClip[] clips)
        {
            // The array is passed whole; which clip plays is left to the audio player.
            AudioManager.GetAudioPlayer().Play3D(clips, transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Near, AudioPlayMode.Single);
        }
    }
}

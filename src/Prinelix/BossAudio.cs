namespace Prinelix
{
    using UnityEngine;
    /// <summary>
    /// `BossAudio` is a `MonoBehaviour` that plays the audio of a `Piscus_Creature` boss and its `InteractiveObject_GOAL`
    /// through the `AudioManager` on the "FX" mixer channel.
    /// </summary>
    public class BossAudio : MonoBehaviour
    {
        // Variables...
        #region Variables...
        [SerializeField] Piscus_Creature _swimCreature;
        [SerializeField] InteractiveObject_GOAL _goal;
        [SerializeField] AudioClip _ambientClip;
        [SerializeField] AudioClip _awakenedClip;
        [SerializeField] AudioClip _deathClip;
        [SerializeField] AudioClip[] _attackedClips;
        [SerializeField] AudioClip[] _jumpedClips;
        [SerializeField] AudioClip[] _landedClips;
        [SerializeField] AudioClip[] _damagedClips;

        AudioActorHandle _ambientHandle;
        #endregion

        /// <summary>
        /// `Start` is a function that is ran when all objects are loaded in the scene and
        /// an instance of the script resides on the given `GameObject`. This function subscribes to
        /// the boss events and starts the ambient audio.
        /// </summary>
        /// <seealso cref="PlaySingle3D"/>
        void Start()
        {
            // Both references are required before anything is subscribed or the ambient loop
            // starts. If either is missing the component stays silent.
            if (_swimCreature != null && _goal != null)
            {
                _swimCreature.Awakened += Boss_Awakened;
                _swimCreature.Attacked += Boss_Attacked;
                _swimCreature.Jumped += Boss_Jumped;
                _swimCreature.Landed += Boss_Landed;
                _goal.Damaged.AddListener(Boss_Damaged);
                _goal.Destroyed.AddListener(Boss_Destroyed);
                _ambientHandle = AudioManager.GetAudioPlayer().Play3D(
                    _ambientClip,
                    this.transform,
                    AudioMixerChannel.FX,
                    AudioRollOffDistance.Far,
                    AudioPlayMode.Persistent
                );
            }
        }

        /// <summary>
        /// Teardown checks each reference on its own rather than both together as Start does. It
        /// always stops the ambient handle, which keeps its default value if Start skipped
        /// playback.
        /// </summary>
        void OnDestroy()
        {
            if (_swimCreature != null)
            {
                _swimCreature.Awakened -= Boss_Awakened;
                _swimCreature.Attacked -= Boss_Attacked;
                _swimCreature.Jumped -= Boss_Jumped;
                _swimCreature.Landed -= Boss_Landed;
            }
            if (_goal != null)
            {
                _goal.Damaged.RemoveListener(Boss_Damaged);
                _goal.Destroyed.RemoveListener(Boss_Destroyed);
            }
            AudioManager.GetAudioPlayer().Stop(_ambientHandle);
            _ambientHandle = AudioActorHandle.Empty;
        }

        /// <summary>
        /// Awakened and Destroyed each play one fixed clip. Attacked, jumped, landed and damaged
        /// pass whole arrays to the array overload of Play3D.
        /// </summary>
        public void Boss_Awakened()
        {
            PlaySingle3D(_awakenedClip);
        }

        public void Boss_Attacked()
        {
            Play3D(_attackedClips);
        }

        public void Boss_Jumped()
        {
            Play3D(_jumpedClips);
        }

        public void Boss_Landed()
        {
            Play3D(_landedClips);
        }

        /// <summary>
        /// The signature matches the listener type of _goal.Damaged; sender and data are unused.
        /// </summary>
        public void Boss_Damaged(IBase sender, IBaseActionEventData data)
        {
            Play3D(_damagedClips);
        }

        /// <summary>
        /// The death clip is a one-shot. The ambient loop keeps playing until OnDestroy stops it.
        /// </summary>
        public void Boss_Destroyed()
        {
            PlaySingle3D(_deathClip);
        }

        /// <summary>
        /// `PlaySingle3D` is a function responsible for playing a single `AudioClip` through the `AudioManager`.
        /// </summary>
        /// <param name="clip">The `AudioClip` we want to play.</param>
        public void PlaySingle3D(AudioClip clip)
        {
            // Uses VeryFar roll-off at the current position. No handle is kept, so these clips
            // cannot be stopped from this class.
            AudioManager.GetAudioPlayer().Play3D(
                clip,
                this.transform.position,
                AudioMixerChannel.FX,
                AudioRollOffDistance.VeryFar,
                AudioPlayMode.Single
            );
        }

        /// <summary>
        /// `Play3D` is a function responsible for playing a clip from the given `AudioClip` array
        /// through the `AudioManager`.
        /// </summary>
        /// <param name="clips">The `AudioClip[]` array we want to pull our clip from.</param>
        void Play3D(AudioClip[] clips)
        {
            AudioManager.GetAudioPlayer().Play3D(
                clips,
                this.transform.position,
                AudioMixerChannel.FX,
                AudioRollOffDistance.VeryFar,
                AudioPlayMode.Single
            );
        }
    }
}

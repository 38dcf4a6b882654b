namespace Prinelix
{
    using UnityEngine;

    /// <summary>
    /// `AnimalAudioBase` is a generic `MonoBehaviour` for a `TAnimal` inherited from `LandAnimal`. It supports ambient,
    /// attacked, killed and damaged audio clips with a getter property cache for the `TAnimal` passed.
    /// </summary>
    public class AnimalAudioBase<TAnimal> : MonoBehaviour where TAnimal : LandAnimal
    {
        // Properties...
        #region Properties...
        protected TAnimal Animal => _animal;
        #endregion

        // Data...
        #region Data...
        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField] TAnimal _animal;
        [SerializeField] AudioClip _ambentAudioCliip;
        [SerializeField] AudioClip[] _attackedAudioClips;
        [SerializeField] AudioClip[] _killedAudioClips;
        [SerializeField] AudioClip[] _damagedAudioClips;
        AudioActorHandle _ambientHandle;
        #endregion

        // Implementation...
        #region Implementation...
        /// <summary>
        /// `Start` is called before the first frame update within the hierarchy of Unity's `MonoBehaviour`. Unless the animal
        /// is dying, this function subscribes to its events and starts the ambient audio.
        /// </summary>
        protected virtual void Start()
        {
            if (_animal != null)
            {
                // A dying animal gets no subscriptions and no ambient loop. OnDestroy still runs
                // its removals and Stop, with the handle left at its default value.
                if ((LandAnimalState)_animal.CurrentState == LandAnimalState.Dying)
                {
                    return;
                }
                _animal.Attacked += Animal_Attacked;
                _animal.Killed += Animal_Killed;
                // The ambient loop is attached to this transform and persistent, so it follows the
                // animal until Stop. The one-shots below use a position captured when they start.
                _ambientHandle = AudioManager.GetAudioPlayer().Play3D(_ambentAudioCliip, this.transform, AudioMixerChannel.FX, AudioRollOffDistance.VeryNear, AudioPlayMode.Persistent);
            }
        }

        /// <summary>
        /// `OnDestroy` is called before the object is destroyed within the sequence of a `MonoBehavio`. This function
        /// unsubscribes from the `Attacked` and `Killed` events and calls our local implementation of `Stop`.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (_animal != null)
            {
                // Mirrors the subscriptions made in Start, so this destroyed component's handlers
                // are not invoked afterwards.
                _animal.Attacked -= Animal_Attacked;
                _animal.Killed -= Animal_Killed;
            }
            Stop();
        }
        
        /// <summary>
        /// `Animal_Attacked` is called when the animal attacks and is responsible
        /// for playing a single clip through the given `AudioPlayer` method in unity `AudioManager` object.
        /// </summary>
        void Animal_Attacked()
        {
            PlaySingle3D(_attackedAudioClips);
        }
        
        /// <summary>
        /// `Animal_Killed` is called when the instance dies and is requesting to play it's clip, calls the `PlaySingle3D`
        /// function and our local implementation of `Stop`.
        /// </summary>
        void Animal_Killed()
        {
            PlaySingle3D(_killedAudioClips);
            // The death clip is started without keeping a handle, so the following Stop only ends
            // the ambient loop.
            Stop();
        }

        /// <summary>
        /// `Animal_Damaged` is called when the instance gets damaged and requsts to play one of the `_damagedAudioClips`.
        /// </summary>
        public void Animal_Damaged()
        {
            PlaySingle3D(_damagedAudioClips);
        }
        
        /// <summary>
        /// `PlaySingel3D` is called from the killed, attacked and damaged implementations that are local to this script. The
        /// function calls the `Audio Manager` object requesting it's audio player to play a 3D event with the given `AudioClip`
        /// argument.
        /// </summary>
        void PlaySingle3D(AudioClip[] clips)
        {
            // Plays at the position read now, not parented to the transform, so the clip stays
            // where the event happened. It uses Far roll-off, while the ambient loop uses
            // VeryNear.
            AudioManager.GetAudioPlayer().Play3D(
                clips,
                this.transform.position,
                AudioMixerChannel.FX,
                AudioRollOffDistance.Far,
                AudioPlayMode.Single
            );
        }

        /// <summary>
        /// `Stop` is a private local implementation that is called within our `OnDestroy` and `Animal_Killed` functions, stopping
        /// the ambient audio that is currently playing.
        /// </summary>
        void Stop()
        {
            // After Animal_Killed this runs again from OnDestroy; resetting to Empty makes that
            // second call pass Empty instead of the stopped handle.
            AudioManager.GetAudioPlayer().Stop(_ambientHandle);
            _ambientHandle = AudioActorHandle.Empty;
        }
        #endregion
    }
}

/*
 * Plays camp fire sounds on the FX channel in response to fire events whose handlers take a sender
 * and event data. Ignition starts a persistent burning loop and cooking starts a persistent
 * cooking loop, each kept by its handle so extinguishing, stopping cooking or destruction can end
 * it. Refuel and attach events play one-shot clips, refuel picking its clips by the event's other
 * type.
 */
namespace Prinelix
{
    using UnityEngine;
    using Utilities;
    public class CampFireAudio : InteractiveAudioHelper
    {
        // Data...
        #region Data...
        [SerializeField] System.Collections.Generic.List<InteractiveAudioCombos.AudioTypeCombo> _refuelClips;
        [SerializeField] AudioClip[] _attachedClips;
        [SerializeField] AudioClip _ignitedClip;
        [SerializeField] AudioClip _burningClip;
        [SerializeField] AudioClip _cookingClip;
        AudioActorHandle _burningAudioHandle;
        AudioActorHandle _cookingAudioHandle;
        #endregion

        // Implementation...
        #region Implementation...
        /// <summary>
        /// `OnDestroy` is called before the object is destroyed within the sequence of a `MonoBehavio`. This function
        /// calls our local implementation of `Stop`.
        /// </summary>
        void OnDestroy() => Stop();

        public void CampFire_Ignited(IBase sender, IBaseActionEventData data)
        {
            PlaySingle3D(_ignitedClip);
            // Passes a position rather than the transform, and keeps the handle so Stop can end
            // the loop.
            _burningAudioHandle = AudioManager.GetAudioPlayer().Play3D(_burningClip, this.transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Near, AudioPlayMode.Persistent);
        }
        
        public void CampFire_Extinguished(IBase sender, IBaseActionEventData data)
        {
            PlaySingle3D(_ignitedClip);
            // Stop ends both the burning and the cooking loops, so extinguishing also silences
            // cooking.
            Stop();
        }
        
        /// <summary>
        /// Keeps the cooking handle so CampFire_StoppedCooking or Stop can end this loop.
        /// </summary>
        public void CampFire_StartedCooking(IBase sender, IBaseActionEventData data) => _cookingAudioHandle = AudioManager.GetAudioPlayer().Play3D(_cookingClip, this.transform.position, AudioMixerChannel.FX, AudioRollOffDistance.VeryNear, AudioPlayMode.Persistent);
        
        public void CampFire_StoppedCooking(IBase sender, IBaseActionEventData data)
        {
            AudioManager.GetAudioPlayer().Stop(_cookingAudioHandle);
            _cookingAudioHandle = AudioActorHandle.Empty;
        }
        
        public void CampFire_Refuelled(IBase sender, IBaseActionEventData data)
        {
            // Finds the first combo whose Type equals data.OtherType, passed as the predicate's
            // extra argument; a type with no matching combo falls through to the first entry
            // below.
            var clips = _refuelClips.FirstOrDefault_NonAlloc((combo, type) => combo.Type == type, data.OtherType);
            if (clips == null)
            {
                // If the list has no entries, clips can still be null, and the null-conditional
                // below then passes a null clip array.
                clips = _refuelClips.FirstOrDefault_NonAlloc();
            }
            // Plays at the position carried by the event data, not at this object's transform.
            AudioManager.GetAudioPlayer().Play3D(
                clips?.AudioClips,
                data.Position,
                AudioMixerChannel.FX,
                AudioRollOffDistance.Near,
                AudioPlayMode.Single
            );
        }
        
        public void CampFire_Attached(IBase sender, IBaseActionEventData data)
        {
            AudioManager.GetAudioPlayer().Play3D(
                _attachedClips,
                this.transform.position,
                AudioMixerChannel.FX,
                AudioRollOffDistance.Near,
                AudioPlayMode.Single
            );
        }

        /// <summary>
        /// `Stop` is a private local implementation that is called within our `OnDestroy` and `CampFire_Extinguished` functions,
        /// stopping the burning and cooking audio that is currently playing.
        /// </summary>
        void Stop()
        {
            // Each handle is stopped and then reset to Empty, so neither field keeps a handle to a
            // stopped sound.
            AudioManager.GetAudioPlayer().Stop(_burningAudioHandle);
            _burningAudioHandle = AudioActorHandle.Empty;
            AudioManager.GetAudioPlayer().Stop(_cookingAudioHandle);
            _cookingAudioHandle = AudioActorHandle.Empty;
        }
        #endregion
    }
}

namespace Prinelix
{
    using UnityEngine;
    /// <summary>
    /// `DoorAudio` is a `DamageAudioHelper` that additionally plays the audio of a door being opened or closed.
    /// </summary>
    public class DoorAudio : DamageAudioHelper
    {
        // Variables...
        #region Variables...
        [SerializeField] AudioClip _openClip;
        [SerializeField] AudioClip _closeClip;
        #endregion

        /// <summary>
        /// `Door_Opened` is an external event reference on `MonoBehaviour` and is called from an outside source.
        /// If the given sender is an `IDoor`, this function plays the close clip when it is opened and the open clip otherwise.
        /// </summary>
        public void Door_Opened(IBase sender, IBaseActionEventData data)
        {
            // Senders that are not IDoor are ignored. When IsOpened is true, _closeClip plays;
            // otherwise _openClip plays. The door's state is read at the moment the event arrives.
            if (sender is IDoor door)
            {
                AudioManager.GetAudioPlayer().Play3D(
                    (door.IsOpened ? _closeClip : _openClip),
                    this.transform.position,
                    AudioMixerChannel.FX,
                    AudioRollOffDistance.Far,
                    AudioPlayMode.Single
                );
            }
        }
    }
}

/*
 * Starts a persistent 3D clip that follows this transform on the FX channel in Start and keeps its
 * handle so Stop or destruction can end it.
 */
namespace Prinelix
{
    using UnityEngine;

    public class AmbientAudioHelper : MonoBehaviour
    {
        [SerializeField] AudioClip _audioClip;
        [SerializeField] AudioRollOffDistance _distance = AudioRollOffDistance.Near;

        AudioActorHandle _handle;

        void Start() =>
            _handle = AudioManager.GetAudioPlayer().Play3D(
                _audioClip,
                this.transform,
                AudioMixerChannel.FX,
                _distance,
                AudioPlayMode.Persistent
            );

        void OnDestroy() => Stop();

        public void Stop()
        {
            AudioManager.GetAudioPlayer().Stop(_handle);
            // Resets to Empty so the field no longer holds the stopped sound.
            _handle = AudioActorHandle.Empty;
        }
    }
}

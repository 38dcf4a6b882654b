/*
 * Plays a persistent 3D ambient clip attached to this transform while the component is enabled.
 * Each frame it glides the object toward TargetPosition at 4 units per second.
 */
using UnityEngine;

public class FlockAudio : MonoBehaviour
{
    [SerializeField]
    private AudioClip _ambientClip;
    private AudioActorHandle _ambientHandle;

    public AudioClip AmbientClip
    {
        get
        {
            return _ambientClip;
        }
        set
        {
            _ambientClip = value;
        }
    }

    public Vector3 TargetPosition { get; set; }

    private void OnEnable()
    {
        _ambientHandle = AudioManager.GetAudioPlayer().Play3D(_ambientClip, transform, AudioMixerChannel.FX, AudioRollOffDistance.VeryFar, AudioPlayMode.Persistent);
    }

    private void OnDisable()
    {
        Stop();
    }

    private void Update()
    {
        // When the object sits exactly on the target, the normalized zero vector yields no
        // movement.
        transform.position += (TargetPosition - transform.position).normalized * 4 * Time.deltaTime;
    }

    public void Stop()
    {
        AudioManager.GetAudioPlayer().Stop(_ambientHandle);
        // Clearing the handle matters because Stop can be called directly and then again from
        // OnDisable.
        _ambientHandle = AudioActorHandle.Empty;
    }
}

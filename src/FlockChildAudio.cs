/*
 * Loops random clips on the attached AudioSource through an MEC coroutine, leaving 0.5–2 s of
 * silence after each clip. Play starts the loop only if nothing is playing, and Stop ends both the
 * loop and the current sound.
 */
using UnityEngine;
using MEC;
using System.Collections.Generic;
using Prinelix;

[RequireComponent(typeof(AudioSource))]
public class FlockChildAudio : MonoBehaviour
{
    [PREFAB_PROCESSOR_GetComponent]
    [SerializeField]
    private AudioSource _audioSource;

    [SerializeField]
    private AudioClip[] _clips;

    private CoroutineHandle _playSequence;

    public void Play()
    {
        if (!_audioSource.isPlaying)
        {
            // Ends any earlier sequence so at most one loop drives the source.
            Timing.KillCoroutines(_playSequence);
            _playSequence = Timing.RunCoroutine(Play_Sequence());
        }
    }

    private IEnumerator<float> Play_Sequence()
    {
        while (true)
        {
            _audioSource.clip = _clips[Random.Range(0, _clips.Length)];
            _audioSource.Play();
            // For a 3 s clip, the next one starts 3.5–5 s later.
            yield return Timing.WaitForSeconds(_audioSource.clip.length + Random.Range(0.5f, 2.0f));
        }
    }

    public void Stop()
    {
        Timing.KillCoroutines(_playSequence);
        _audioSource.Stop();
    }
}

/*
 * Plays each video clip in order through a VideoPlayer whose sound goes to one AudioSource. After
 * the last clip it hides the container and clears the clip. Skip stops only the clip now playing,
 * and the loop moves on to the next clip.
 */
using System;
using System.Collections.Generic;
using MEC;
using UnityEngine;
using UnityEngine.Video;

namespace Prinelix.UI
{
  public class VideoClipsPlayer : IClipsPlayer, IDisposable
  {
    [SerializeField] private GameObject m_container;
    [SerializeField] private VideoPlayer m_player;
    [SerializeField] public VideoClip[] m_clips;
    [SerializeField] private AudioSource m_audioSource;
    private bool m_skip;

    public IEnumerator<float> Play_Sequence()
    {
      m_container.SetActive(true);
      foreach (var c in m_clips)
      {
        m_player.clip = c;
        m_player.audioOutputMode = VideoAudioOutputMode.AudioSource;
        m_player.EnableAudioTrack(0, true);
        m_player.SetTargetAudioSource(0, m_audioSource);
        m_player.Prepare();
        // Play starts only after Prepare finishes, which is checked once per frame.
        while (!m_player.isPrepared)
        {
          yield return 0f;
        }

        m_player.Play();
        // isPlaying turns false when a clip ends, which ends this wait.
        while (m_player.isPlaying)
        {
          if (m_skip)
          {
            m_player.Stop();
            m_skip = false;
            break;
          }
          yield return 0f;
        }
      }

      Dispose();
    }

    public void Skip()
    {
      m_skip = true;
    }

    public void Dispose()
    {
      m_container.SetActive(false);
      m_player.Stop();
      m_player.clip = null;
    }
  }
}

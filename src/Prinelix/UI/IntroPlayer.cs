/*
 * Plays a list of intro sequences in order. Each one shows its container for its display time,
 * with a one-second fade from black in and out. Skip sets a flag that the running loop checks
 * every frame. It ends only the current sequence, and the outer loop then starts the next one.
 */
using System;
using System.Collections.Generic;
using MEC;
using UnityEngine;

namespace Prinelix.UI
{
  public class IntroPlayer : IClipsPlayer, IDisposable
  {
    [SerializeField] private IntroSequence[] m_sequences;
    private IntroSequence m_sequence;
    private CoroutineHandle m_handle;
    private bool m_skip;

    public IEnumerator<float> Play_Sequence()
    {
      foreach (var c in m_sequences)
      {
        m_sequence = c;
        m_handle = Timing.RunCoroutine(m_sequence.Play_Sequence());
        while (m_handle.IsRunning)
        {
          // The flag is cleared after use so the next sequence is not skipped as well.
          if (m_skip)
          {
            Dispose();
            m_skip = false;
            break;
          }
          yield return 0f;
        }
      }
    }

    public void Skip()
    {
      m_skip = true;
    }

    public void Dispose()
    {
      Timing.KillCoroutines(m_handle);
      m_sequence?.Dispose();
      m_sequence = null;
    }

    public class IntroSequence : IDisposable
    {
      [SerializeField] private GameObject m_container;
      [SerializeField] private float m_displayTime;

      public IEnumerator<float> Play_Sequence()
      {
        m_container.SetActive(true);
        Fader.Instance.SetFadeColor(Color.black);
        yield return Fader.Instance.FadeIn_Async(1f, FadeMode.Solid);
        yield return Timing.WaitForSeconds(m_displayTime);
        yield return Fader.Instance.FadeOut_Async(1f, FadeMode.Solid);
        // On normal completion the sequence hides its own container; on a skip,
        // IntroPlayer.Dispose hides it.
        Dispose();
      }

      public void Dispose()
      {
        m_container.SetActive(false);
      }
    }
  }
}

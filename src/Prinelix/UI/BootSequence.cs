/*
 * Runs the startup screen. It plays the clip sequence from m_player and lets a UI confirm, cancel
 * or escape press skip it, fades the container in with sound, then waits for a press. After that
 * it fades the screen and audio out together and loads the main menu. Play is one MEC coroutine
 * that drives every stage, and both audio fades write AudioListener.volume through
 * FadeAudioCallback.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Prinelix.Intro;
using Prinelix.Utilities;
using MEC;
using Rewired;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;

namespace Prinelix.UI
{
  public class BootSequence : SerializedMonoBehaviour
  {
    #region Unity
    [SerializeField] private IClipsPlayer m_player;
    [SerializeField] private GameObject m_container;
    [SerializeField] private TextScreenViewAdapterBase m_textScreen;

    private void Start()
    {
      QualitySettings.vSyncCount = 0;
      // Time scale is reset to 1 because the LeanTween value tweens below run on scaled time and
      // would not advance at 0.
      Time.timeScale = 1;
      Timing.RunCoroutine(Play());
    }
    #endregion

    private IEnumerator<float> Play()
    {
      RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, false, 0);
      RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, true, 8);
      AudioListener.volume = 0;

      var sequence = Timing.RunCoroutine(m_player.Play_Sequence());
      while (sequence.IsRunning)
      {
        if (CheckInputPressed())
        {
          m_player.Skip();
          yield return 0f;
        }
        yield return 0f;
      }

      Timing.KillCoroutines(sequence);
      yield return 0;

      m_container.SetActive(true);
      var fadeAudio = LeanTween.value(gameObject, 0, 1, 2.7f).setOnUpdate(FadeAudioCallback);
      Fader.Instance.SetFadeColor(Color.black);
      Fader.Instance.FadeIn(2.7f, FadeMode.Solid);
      while (Fader.Instance.IsFading)
      {
        // A press during the fade ends this wait. GetButtonDown stays true for the rest of that
        // frame, so the next loop also exits at once and one press both skips the fade and
        // confirms.
        if (CheckInputPressed()) break;

        yield return 0f;
      }

      while (!CheckInputPressed()) yield return 0f;

      yield return 0f;

      // If the fade-in was cut short, its tween is still running. It is cancelled here so the
      // fade-out starts from the current volume rather than from 1.
      LeanTween.cancel(fadeAudio.id);
      fadeAudio = LeanTween.value(gameObject, AudioListener.volume, 0, 2.7f).setOnUpdate(FadeAudioCallback);

      yield return Fader.Instance.FadeOut_Async(2.7f, Fader.Instance.CurrentValue, FadeMode.Solid);

      LeanTween.cancel(fadeAudio.id);
      AudioListener.volume = 0f;

      Fader.Instance.ResetFade(FadeMode.Solid, FadeDirection.In);
      LoadMenu();
    }

    private bool CheckInputPressed()
    {
      return ReInput.players.Players.Any_NonAlloc(p => p.GetButtonDown(RewiredAction.UI_Confirm) ||
                                                   p.GetButtonDown(RewiredAction.UI_Cancel) ||
                                                   p.GetButtonDown(RewiredAction.UI_Escape));
    }

    private void FadeAudioCallback(float value)
    {
      AudioListener.volume = Mathf.Clamp01(value);
    }

    private void LoadMenu()
    {
      m_textScreen.SetHeaderText("TEXT_LOADING");
      m_textScreen.Show();
      SceneManager.LoadScene((int)SceneIndex.MainMenu);
    }
  }
}

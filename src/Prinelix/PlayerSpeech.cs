/*
 * Queues player voice lines by clip name and plays them one at a time with subtitles. Play appends
 * a matching entry to _clips and starts Speech_Sequence only when nothing is speaking. Each run
 * shows the first entry's subtitle, plays its audio, waits about seven seconds, hides the view and
 * calls FinishSpeaking, which starts the next entry or empties the queue. Initialize or SetView
 * falls back to a null view adapter when no view is given.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
   using UI;
   using Language;

   public class PlayerSpeech : ControllerBase, IPlayerSpeech, IIdleUntilInitialized
   {
      [System.Serializable]
      private class SpeechElement
      {
         public AudioClip Clip;
         public AudioClip ClipFemale;
         [LocalizationTermDropdown, LocalizationTermPreview]
         public string Subtitle;
      }

      private PlayerSpeechViewAdapterBase _view; // This is the view used by the logic controller to display stuff

      [SerializeField]
      private List<SpeechElement> _speech;

      private List<SpeechElement> _clips = new List<SpeechElement>();
      private bool _speaking;
      private IPlayer _player;

      #region REQUIRED_OVERRIDES
      public PlayerSpeechViewAdapterBase View => _view;
      #endregion

      #region IIDLE_UNTIL_INITIALIZED
      private bool _initialized = false;
      public bool IsInitialized => _initialized;
      #endregion

      public void Initialize()
      {
         if (_initialized)
         {
            return;
         }

         _initialized = true;

         if (_view == null)
         {
            Debug.LogError("PlayerSpeech:: No view component found!");
            _view = NullPlayerSpeechViewAdapter.Instance;
         }
      }

      public override void SetView(ViewAdapterBase view)
      {
         _view = view as PlayerSpeechViewAdapterBase;
         if (_view == null)
         {
            Debug.LogError("PlayerSpeech:: No view component found!");
            _view = NullPlayerSpeechViewAdapter.Instance;
         }
      }

      public void SetPlayer(IPlayer player) => _player = player;

      public void Play(string name, int gender, bool underwater)
      {
         // Matches on the asset name of the male clip; entries without a Clip can never be found,
         // and unknown names are ignored.
         var speech = _speech.Find(s => s.Clip != null && s.Clip.name == name);
         if (speech != null)
         {
            _clips.Add(speech);

            if (!_speaking)
            {
               StartCoroutine(Speech_Sequence(gender, underwater));
            }
         }
      }

      private IEnumerator Speech_Sequence(int gender, bool underwater)
      {
         _speaking = true;
         var speech = _clips[0];

         if (!string.IsNullOrEmpty(speech.Subtitle))
         {
            _view.SubtitlesLabel.Text = speech.Subtitle;
            _view.Show();
         }

         yield return new WaitForSeconds(0.1f);

         // Audio plays only when both clips exist and the player is not underwater; gender 0 picks
         // Clip and any other value picks ClipFemale. The subtitle shows either way.
         if (speech.Clip && speech.ClipFemale && !underwater)
         {
            AudioManager.GetAudioPlayer().Play3D((gender == 0) ? speech.Clip : speech.ClipFemale, _player.transform, AudioMixerChannel.Voice, AudioRollOffDistance.Far);
         }

         yield return new WaitForSeconds(7);

         _view.Hide();
         yield return new WaitForSeconds(0.1f);
         FinishSpeaking(gender, underwater);
      }

      private void FinishSpeaking(int gender, bool underwater)
      {
         // The finished entry stays at index 0 until here, so it is removed before the next run
         // reads _clips[0]. Queued entries reuse the gender and underwater values of the call that
         // started the run. When the last entry finishes, the queue is cleared and _speaking is
         // reset so Play can start a new run.
         if (_clips.Count > 1)
         {
            _clips.RemoveAt(0);
            StartCoroutine(Speech_Sequence(gender, underwater));
         }
         else
         {
            _clips.Clear();
            _speaking = false;
         }

      }
   }
}

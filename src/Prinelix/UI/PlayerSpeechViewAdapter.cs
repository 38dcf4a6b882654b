/*
 * Shows and hides the subtitle panel by activating its canvas group and tweening its alpha over
 * 0.15 s with LeanTween. _fadingOut marks a hide in progress. The panel is deactivated, and
 * base.Hide called, only once that fade-out completes.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public class PlayerSpeechViewAdapter : PlayerSpeechViewAdapterBase
	{
		[SerializeField] UCanvasGroupViewAdapter _canvasGroup;
		[SerializeField] public TMPLabelViewAdapter _subtitlesLabel;

		public override ICanvasGroupViewAdapter CanvasGroup { get { return _canvasGroup; } }
		public override ILabelViewAdapter SubtitlesLabel { get { return _subtitlesLabel; } }

		bool _fadingOut;

		public override void Show()
		{
			// A pending fade-out is cancelled and the subtitle restored to fully visible.
			if (_fadingOut)
			{
				// Cancelling this GameObject's tweens drops the fade-out and its FadedOut
				// callback, so the panel stays active.
				LeanTween.cancel(gameObject);
				_fadingOut = false;
				Fade(1);
			}
			// Otherwise showing is ignored when already active, which avoids restarting the fade.
			else if (_canvasGroup.gameObject.activeSelf != true)
			{
                _canvasGroup.gameObject.SetActive(true);
                LeanTween.value(gameObject, Fade, 0, 1, 0.15f);

                base.Show();
            }
        }

		public override void Hide()
		{
			if (_canvasGroup.gameObject.activeSelf == true)
			{
				_fadingOut = true;
				LeanTween.value(gameObject, Fade, 1, 0, 0.15f).setOnComplete(FadedOut);
          }
		}

        void FadedOut()
        {
			_fadingOut = false;
			_canvasGroup.gameObject.SetActive(false);

			base.Hide();
        }

		void Fade(float value)
		{
			_canvasGroup.Alpha = value;
		}
	}
}

using UnityEngine;

namespace Prinelix.UI
{
	public class PlayerSpeechViewAdapter : PlayerSpeechViewAdapterBase
	{
		[SerializeField] UCanvasGroupViewAdapter _canvasGroup;
		[SerializeField] public TMPLabelViewAdapter _subtitlesLabel;

		public override ICanvasGroupViewAdapter CanvasGroup { get { return _canvasGroup; } }
		public override ILabelViewAdapter SubtitlesLabel { get { return _subtitlesLabel; } }

		public override void Show()
		{
			// Showing is ignored when already active, which avoids restarting the fade.
			if (_canvasGroup.gameObject.activeSelf != true)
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
				// The object is deactivated, and base.Hide called, only once the 0.15 s fade
				// completes.
				LeanTween.value(gameObject, Fade, 1, 0, 0.15f).setOnComplete(FadedOut);
          }
		}

        void FadedOut()
        {
			_canvasGroup.gameObject.SetActive(false);

			base.Hide();
        }

		void Fade(float value)
		{
			_canvasGroup.Alpha = value;
		}
	}
}

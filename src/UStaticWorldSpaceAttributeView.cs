/*
 * Shows a radial bar that tracks an attribute's value while the attribute exists. Show resets the
 * view, replaces any running MEC sequence, sets the fill at once and activates the canvas group.
 * It then smooth-fills toward the value each frame until the attribute is destroyed. Hide stops
 * the sequence and fades alpha from 1 to 0 over 0.2 seconds, after which Reset hides the group and
 * restores alpha.
 */
using System.Collections.Generic;
using Prinelix;
using Prinelix.UI;
using Prinelix.Utilities;
using MEC;
using UnityEngine;

public class UStaticWorldSpaceAttributeView : WorldSpaceAttributeViewBase
{
    [SerializeField]
    private UCanvasGroupViewAdapter _canvasGroup;

	[SerializeField]
    private UFilledImageViewAdapter _radialBar;

	private CoroutineHandle _showSequence;

	private void Start()
    {
        Reset();
    }

	public override void Show(IHaveAttribute attribute)
    {
        if(attribute.IsNullOrDestroyed())
        {
            return;
        }

        Reset();

        Timing.KillCoroutines(_showSequence);
        _showSequence = Timing.RunCoroutine(Show_Sequence(attribute));
    }

	public override void Hide()
	{
		Timing.KillCoroutines(_showSequence);
		FadeOutAndReset();
	}

	private void FadeOutAndReset()
    {
        LeanTween.value(gameObject, FadeCallback, 1f, 0f, 0.2f)
            .setOnComplete(Reset);
    }

    private void Reset()
    {
		// Cancelling tweens first keeps a fade that is still pending from hiding the group after a
		// new Show.
		LeanTween.cancel(gameObject);
        _canvasGroup.Alpha = 1f;
        _canvasGroup.transform.gameObject.SetActive(false);
	}

    private IEnumerator<float> Show_Sequence(IHaveAttribute attribute)
    {
        _radialBar.Fill = Mathf.Max(0f, attribute.GetValue());
        _canvasGroup.transform.gameObject.SetActive(true);

        while(!attribute.IsNullOrDestroyed())
        {
            _radialBar.SmoothFill(Mathf.Max(0f, attribute.GetValue()), 15f);
            yield return 0f;
        }
    }

    void FadeCallback(float value)
    {
        _canvasGroup.Alpha = value;
    }
}

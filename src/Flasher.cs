/*
 * Pulses an image between white and mid-grey while a slider's normalized value is at or below
 * _threshold. The pulse stops when the value rises above the threshold or the watch view hides.
 * The _flashing flag keeps the tween from being started twice.
 */
using Prinelix;
using Prinelix.UI;
using UnityEngine;

public class Flasher : MonoBehaviour
{
	[SerializeField]
	private WatchViewAdapterBase _watchView;

	[SerializeField]
	private USliderViewAdapter _slider;

	[SerializeField]
	private UImageViewAdapter _image;

	[SerializeField]
	private float _threshold;

	private bool _flashing;

	private void Awake()
	{
		_watchView.ShowView += Watch_Show;
		_watchView.HideView += Watch_Hide;

		_slider.ValueChanged += Slider_ValueChanged;
	}

	private void OnDestroy()
	{
		if (_watchView != null)
		{
			_watchView.ShowView -= Watch_Show;
			_watchView.HideView -= Watch_Hide;
		}

		if(_slider != null)
        {
			_slider.ValueChanged -= Slider_ValueChanged;
		}
	}

	private void Watch_Show()
	{
		// Showing the watch re-runs the threshold check with the current value, so a value that is
		// already low starts flashing at once.
		Slider_ValueChanged(_slider.NormalizedValue);
	}

	private void Watch_Hide()
	{
		Stop();
	}

	private void Slider_ValueChanged(float value)
	{
		if (value <= _threshold && !_flashing)
		{
			// The tween runs from 1 to 0.5 over 0.7 seconds and ping-pongs until Stop cancels it.
			LeanTween.value(gameObject, (val) =>
			{
				_image.Color = new Color(val, val, val, 1f);
			}, 1f, 0.5f, 0.7f)
			.setLoopPingPong();

			_flashing = true;
		}
		else if (value > _threshold && _flashing)
		{
			Stop();
		}
	}

	public void Stop()
	{
		LeanTween.cancel(gameObject);
		_image.Color = Color.white;
		_flashing = false;
	}
}

/*
 * Each frame tints the slider's fill image along a gradient formed by the colors array, blending
 * the two adjacent entries picked by the slider's normalized value.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (Slider))]
public class SliderColors : MonoBehaviour
{
	[SerializeField]
    private Color[] colors;

	[SerializeField]
	private Image _fillSprite;

    private Slider _slider;

    private void Start()
    {
        _slider = GetComponent<Slider>();
        Update();
    }

    private void Update()
    {
        float levelValue = _slider.normalizedValue;
        // With four colors and a value of 0.5, levelValue is 1.5, so the tint is halfway between
        // colors[1] and colors[2]. At a value of 1.0 it is exactly colors[3].
        levelValue *= (colors.Length - 1);

        int iValue = Mathf.FloorToInt(levelValue);
        var color = colors[0];
        if (iValue >= 0)
        {
            if (iValue + 1 < colors.Length)
            {
                float vLerp = levelValue - iValue;
                color = Color.Lerp(colors[iValue], colors[iValue + 1], vLerp);
            }
            else if (iValue < colors.Length)
            {
                color = colors[iValue];
            }
            else
            {
                color = colors[colors.Length - 1];
            }
        }

        _fillSprite.color = color;
    }
}

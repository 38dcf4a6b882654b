/*
 * Shows the first value drop images and hides the rest.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlotUI : MonoBehaviour
{
    [SerializeField]
    private Image[] _dropSprites;

    public void Refresh(int value)
    {
        for (int c = 0; c < _dropSprites.Length; c++)
        {
            // Value 2 enables indices 0 and 1; zero or less hides all.
            _dropSprites[c].enabled = value - 1 >= c;
        }
    }
}

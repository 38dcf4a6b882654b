/*
 * Holds data and views for on-screen direction indicators. IndicatorDataBase stores a point that
 * the presenter reads as a world position, and IndicatorElementBase keeps that data after
 * Initialize. DamageIndicatorElement fades its image out and destroys itself.
 */
using System;
using UnityEngine;

namespace Prinelix.UI
{
  [Serializable]
  public class IndicatorDataBase
  {
    public Vector3 Direction { get; set; }

    public IndicatorDataBase(Vector3 direction)
    {
      Direction = direction;
    }
  }

  public abstract class IndicatorElementBase : MonoBehaviour
  {
    [SerializeField] private IndicatorElementViewBase _view;

    protected IndicatorElementViewBase View { get { return _view; } }

    private IndicatorDataBase _data;

    public IndicatorDataBase Data { get { return _data; } }

    /// <summary>
    /// Must be called before the presenter's next Update, which reads Data to turn the indicator.
    /// </summary>
    public void Initialize(IndicatorDataBase data)
    {
      _data = data;
    }
  }

  #region DamageIndicatorElement
  public class DamageIndicatorElement : IndicatorElementBase
  {
    [SerializeField] private float _fadeDuration = 4f;

    [SerializeField] private LeanTweenType _fadeCurve = LeanTweenType.linear;

    private void Start()
    {
      // Alpha goes from 1 to 0 over _fadeDuration (4 seconds by default), and the completion
      // callback destroys the whole object.
      LeanTween.value(gameObject, 1f, 0, _fadeDuration)
               .setEase(_fadeCurve)
               .setOnUpdate(Fade_OnUpdate)
               .setOnComplete(Fade_OnComplete);
    }

    private void Fade_OnUpdate(float value)
    {
      // The color is copied, changed and written back so only its alpha changes.
      Color color = View.IndicatorImage.Color;
      color.a = value;
      View.IndicatorImage.Color = color;
    }

    private void Fade_OnComplete()
    {
      Utilities.BravaNia.Destroy(gameObject);
    }
  }
  #endregion

  public class IndicatorElement : IndicatorElementBase
  {
  }
}

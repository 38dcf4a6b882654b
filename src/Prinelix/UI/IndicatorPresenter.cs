/*
 * Spawns and turns damage direction indicators. After SetPlayer subscribes to the player's
 * DirectionalDamage event, each event clones the view's indicator prefab, gives it the event data
 * and parents it under the view's container. Update then rotates each tracked indicator toward the
 * damage source relative to where the player faces. Destroyed indicators are dropped from the list
 * in Update.
 */
using UnityEngine;
using System.Collections.Generic;
using Prinelix.Utilities;

namespace Prinelix.UI
{
  public class IndicatorPresenter : ControllerBase, INeedPlayerComponent
  {
    [SerializeField] private IndicatorViewBase _view;

    private List<IndicatorElementBase> _indicators = new List<IndicatorElementBase>();

    private IPlayer _player;
    IPlayer INeedPlayerComponent.Player { get { return _player; } }

    #region Unity

    private void Start()
    {
      if (_view == null)
      {
        Debug.LogError("IndicatorPresenter:: No view component assigned!");
        _view = NullIndicatorViewBase.Instance;
      }
    }
    #endregion

    public override void SetView(ViewAdapterBase view)
    {
      _view = view as IndicatorViewBase;
      if (_view == null)
      {
        Debug.LogError("IndicatorPresenter:: No view component assigned!");
        _view = NullIndicatorViewBase.Instance;
      }
    }

    /// <summary>
    /// Update does nothing until this is called, and calling it twice subscribes the handler twice.
    /// </summary>
    public void SetPlayer(IPlayer player)
    {
      _player = player;
      _player.Statistics.DirectionalDamage += PlayerStatistics_DirectionalDamage;
    }

    private void OnDestroy()
    {
      if (_player != null && _player.Statistics != null)
      {
        _player.Statistics.DirectionalDamage -= PlayerStatistics_DirectionalDamage;
      }
    }

    public void NewIndicator(IndicatorDataBase data)
    {
      if (data == null) return;

      // The prefab is a DamageIndicatorElement, so each clone starts its own fade in Start.
      var indicator = GameObject.Instantiate(_view.IndicatorPrefab) as IndicatorElementBase;
      indicator.Initialize(data);
      AddIndicator(indicator);
    }

    private void Update()
    {
      if (_player == null) return;

      for (int i = 0; i < _indicators.Count; i++)
      {
        IndicatorElementBase indicator = _indicators[i];
        if (BravaNia.IsNullOrDestroyed(indicator))
        {
          _indicators.Remove(indicator);
          return;
        }
        
        Vector3 playerTransform = _player.transform.forward;
        // Flattening the offset keeps the source's height from changing the angle.
        Vector3 targetTransform = indicator.Data.Direction - _player.transform.position;
        targetTransform.y = 0;
        targetTransform.Normalize();

        float val = -Vector3.Dot(Vector3.Cross(playerTransform, targetTransform), _player.transform.up);

        float angle = Vector3.Angle(targetTransform, playerTransform);
        // Vector3.Angle is unsigned (0 to 180), so the side value maps it onto 0 to 360. A source
        // 90° to the right gives val -1 and becomes 270, while one 90° to the left stays 90.
        angle = AngleCircumference(val, angle);

        // Slerping by 10·deltaTime each frame eases the indicator toward that rotation instead of
        // snapping it there.
        indicator.transform.localRotation = Quaternion.Slerp(indicator.transform.localRotation, Quaternion.AngleAxis(angle, new Vector3(0, 0, 1)), 10 * Time.deltaTime);
      }
    }

    public void AddIndicator(IndicatorElementBase indicator)
    {
      // An indicator that is already listed is neither reparented nor added again.
      if (!_indicators.Contains(indicator))
      {
        indicator.transform.SetParent(_view.IndicatorContainer.Transform, false);
        _indicators.Add(indicator);
      }
    }

    public void RemoveIndicator(IndicatorElementBase indicator)
    {
      _indicators.Remove(indicator);
    }

    public void DestroyIndicator(IndicatorElementBase indicator)
    {
      RemoveIndicator(indicator);
      BravaNia.Destroy(indicator.gameObject);
    }

    private void PlayerStatistics_DirectionalDamage(IndicatorDataBase data)
    {
      NewIndicator(data);
    }

    /// <summary>
    /// A negative first argument turns the angle into 360 minus the angle. Zero or positive returns
    /// it unchanged.
    /// </summary>
    public float AngleCircumference(float dot, float angle)
    {
      float newAngle = angle;
      float maxAngle = 360;

      newAngle = angle;

      if (dot < 0)
        newAngle = maxAngle - angle;

      return newAngle;
    }
  }
}

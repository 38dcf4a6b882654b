/*
 * Gives ocean temperature by depth. A surface value of 78 is scaled by a thermocline curve built
 * in Awake, whose keys map depth divided by 7000 to a fraction of the surface temperature. Also
 * reports a UV index, which is always High.
 */
using Prinelix;
using Prinelix.Utilities;
using Renmelia;
using UnityEngine;


public class AtmosphereTemperature : Singleton<AtmosphereTemperature>
{
  [SerializeField]
  private AnimationCurve _oceanTemperatureThermocline;

  private float _oceanTemperature;

  private void Awake()
  {
    _oceanTemperature = 78;
    InitializeOceanTemperature();
  }

  /// <summary>
  /// Seting up the ocean temperature based on depth
  /// </summary>
  private void InitializeOceanTemperature()
  {
    _oceanTemperatureThermocline.keys = null;
    // Key times are depth / 7000 and key values are temperature / 75, so the surface key evaluates
    // to about 1 and deeper keys are fractions of it; the last key sits at depth 7000, time 1.
    var thermoclineSurfaceNormalizedTime = 0.00014285714f;
    var thermoclineNormalizedTemperature = 0.013333334f;
    _oceanTemperatureThermocline.AddKey(0, 75 * thermoclineNormalizedTemperature);
    _oceanTemperatureThermocline.AddKey(500 * thermoclineSurfaceNormalizedTime, 68 * thermoclineNormalizedTemperature);
    _oceanTemperatureThermocline.AddKey(700 * thermoclineSurfaceNormalizedTime, 53.6f * thermoclineNormalizedTemperature);
    _oceanTemperatureThermocline.AddKey(900 * thermoclineSurfaceNormalizedTime, 46.4f * thermoclineNormalizedTemperature);
    _oceanTemperatureThermocline.AddKey(1250 * thermoclineSurfaceNormalizedTime, 41.8f * thermoclineNormalizedTemperature);
    _oceanTemperatureThermocline.AddKey(1500  * thermoclineSurfaceNormalizedTime, 41 * thermoclineNormalizedTemperature);
    _oceanTemperatureThermocline.AddKey(2000 * thermoclineSurfaceNormalizedTime, 40.1f * thermoclineNormalizedTemperature);
    _oceanTemperatureThermocline.AddKey(3500 * thermoclineSurfaceNormalizedTime, 39.2f * thermoclineNormalizedTemperature);
    _oceanTemperatureThermocline.AddKey(7000 * thermoclineSurfaceNormalizedTime, 33.8f * thermoclineNormalizedTemperature);
  }

  /// <summary>
  /// For depth -3500 the curve reads time 0.5 and value 39.2 / 75, about 0.523, which times 78
  /// gives about 40.8.
  /// </summary>
  public float GetOceanTemperatureForDepth(float depth)
  {
    // Negative depth is scaled by 1/7000 before use, so depth -128 reads the curve at about 0.018; zero
    // or positive depth gives the surface value.
    return _oceanTemperature * (depth < 0 ? _oceanTemperatureThermocline.Evaluate(Mathf.Abs(depth * 0.00014285714f)) : 1);
  }

  public UVIndex GetUVIndex()
  {
    return UVIndex.High;
  }
}

/*
 * Plays lightning strikes while the owning weather event is active. Each UpdateEffect call starts
 * a random strike only when the previous one has finished. The strike coroutine drives the light
 * and the global _SheetLightning value from a curve, then waits out an interval and the thunder
 * audio before allowing the next strike. Cease kills a running strike and resets what the
 * coroutine would have reset.
 */
using System.Collections.Generic;
using UnityEngine;
using Prinelix;
using MEC;

public class LightningWeatherEventEffect : WeatherEventEffectBase
{
  [SerializeField]
  private Light _light;
  [SerializeField]
  private AudioSource _audio;
  [SerializeField]
  private LightningEffect[] _lightningEffects;

  private CoroutineHandle _lightningSequence;

  private bool _isDone = true;

  public override void UpdateEffect(float normalizedFade)
  {
    if (!WeatherEvent.IsActive)
      return;

    // _isDone prevents overlapping strikes; it is cleared when a strike starts and set again at
    // the strike's end or in Cease.
    if (_isDone)
    {
      LightningEffect lightning = _lightningEffects[Random.Range(0, _lightningEffects.Length)];
      _lightningSequence = Timing.RunCoroutine(Lightning_Sequence(lightning));
    }
  }

  private IEnumerator<float> Lightning_Sequence(LightningEffect lightning)
  {
    _isDone = false;
    _light.enabled = true;
    _audio.clip = lightning.Clip;
    _audio.Play();

    float timer = 0;
    // Curve time runs from 0 to 1 over Duration, and the curve value scales LightIntensity.
    while (timer < lightning.Duration)
    {
      timer += Time.deltaTime;
      float lightningValue = lightning.LightCurve.Evaluate(timer / lightning.Duration);
      _light.intensity = lightningValue * lightning.LightIntensity;
      Shader.SetGlobalFloat("_SheetLightning", lightningValue);
      yield return 0;
    }

    // Example: Duration 0.5 and Interval 3 hold the next strike until at least 3.5 seconds after
    // this one started, or longer if the clip is still playing.
    while (timer < lightning.Duration + lightning.Interval || _audio.isPlaying)
    {
      timer += Time.deltaTime;
      yield return 0;
    }

    Shader.SetGlobalFloat("_SheetLightning", 0);
    _light.enabled = false;
    _isDone = true;
  }

  public override void Cease()
  {
    base.Cease();
    // Stopping the coroutine skips its cleanup, so the light, global and _isDone are reset here.
    Timing.KillCoroutines(_lightningSequence);
    Shader.SetGlobalFloat("_SheetLightning", 0);
    _light.enabled = false;
    _isDone = true;

  }

  [System.Serializable]
  public class LightningEffect
  {
    public AnimationCurve LightCurve;
    public float LightIntensity;
    public AudioClip Clip;
    public float Duration;
    public float Interval;
  }
}

/*
 * Runs one weather event through build, hold and dissipate phases, timed in game minutes from
 * _startedTime. StartEvent starts a coroutine that fades the event in until build time plus
 * duration and then calls StopEvent. StopEvent's coroutine fades the event out over the dissipate
 * time, ceases effects and shader values, clears the event from AtmosphereStorm and deactivates
 * the GameObject. Both loops evaluate the color gradients at the current time of day and feed
 * NormalizedFadeValue to the effects, and the Get*Color methods blend callers' base colors toward
 * those colors. Save and Load keep the start state so that a loaded event can resume mid-phase.
 */
using UnityEngine;
using Prinelix;
using Prinelix.Serialization.Json;
using System.Collections.Generic;
using MEC;
using System;

public class WeatherEvent : MonoBehaviour
{
	public int Percentage { get { return _percentage; } }
	[SerializeField, HideInInspector] int _percentage;

	public float BuildTime { get { return _buildTime; } }
	[SerializeField, HideInInspector] float _buildTime;

	public float Duration { get { return _duration; } }
	[SerializeField, HideInInspector] float _duration;

	public float DissipateTime { get { return _dissipateTime; } }
	[SerializeField, HideInInspector] float _dissipateTime;

	/// <summary>
	/// All three phases are in game minutes; for example, 10 + 20 + 5 = 35 minutes, or about 0.58
	/// hours.
	/// </summary>
	public float TotalEventMinutes { get { return _buildTime + _duration + _dissipateTime; } }
	public float TotalEventHours { get { return TotalEventMinutes / 60f; } }

	public float Temperature { get { return _temperature; } }
	[SerializeField, HideInInspector] float _temperature;

	/// <summary>
	/// Treats _temperature as Fahrenheit: (F - 32) times about 5/9, so 212 gives roughly 100.
	/// </summary>
	public float TemperatureC { get { return (_temperature - 32f) * 0.555555f; } }

	public float Humidity { get { return _humidity; } }
	[SerializeField, HideInInspector] float _humidity;

	public bool AffectSpecular { get { return _affectSpecular; } }
	[SerializeField, HideInInspector] bool _affectSpecular = false;
	[SerializeField, HideInInspector] float _specularPower = 1f;

	public float SpecularPower { get { return _specularPower; } }

	public bool AffectLights { get { return _affectLights; } }
	[SerializeField, HideInInspector] bool _affectLights = false;

	[SerializeField, HideInInspector] Gradient _sunColorGradient;
	/// <summary>
	/// The cached colors are refreshed by UpdateLights and UpdateAmbient each tick and read by the
	/// color getters.
	/// </summary>
	private Color _sunColor;

	[SerializeField, HideInInspector] Gradient _moonColorGradient;
	private Color _moonColor;

	[SerializeField, HideInInspector] Gradient _ambientSkyColorGradient;
	private Color _ambientSkyColor;

	[SerializeField, HideInInspector] Gradient _ambientGroundColorGradient;
	private Color _ambientGroundColor;

	[SerializeField] List<WeatherEventEffectBase> _effects = null;

	/// <summary>
	/// _startTime is not read by the sequences; it is only exposed and round-tripped through Save
	/// and Load.
	/// </summary>
	private float _startTime;
	/// <summary>
	/// Game-time stamp that every phase measurement is taken against.
	/// </summary>
	private DateTime _startedTime;

	private bool _isActive = false;
	private bool _hasStarted = false;
	private float _normalizedBuildTime;
	private float _normalizedDissipateTime;
	private bool _fading;

	private CoroutineHandle _startSequence;
	private CoroutineHandle _stopSequence;

	public float StartTime { get { return _startTime; } set { _startTime = value; } }
	public DateTime StartedTime { get { return _startedTime; } set { _startedTime = value; } }

	/// <summary>
	/// While fading in this is build progress rising from 0 to 1; after CeaseEvent it is dissipate
	/// progress falling from 1 to 0.
	/// </summary>
	public float NormalizedFadeValue { get { return !_fading ? _normalizedDissipateTime : _normalizedBuildTime; } }
	public bool IsActive { get { return _isActive; } }
	public bool HasStarted { get { return _hasStarted; } }

	public event WeatherEventHandler Started;
	protected virtual void OnStarted(WeatherEvent weather) { if (Started != null) Started(weather); }

	public event EmptyEventHandler Stopped;
	protected virtual void OnStopped() { if (Stopped != null) Stopped(); }

	/// <summary>
	/// Clears both events so the destroyed object no longer holds references to its subscribers.
	/// </summary>
	void OnDestroy()
	{
		Started = null;
		Stopped = null;
	}

	public void StartEvent()
	{
		// Killing both sequences and any pending delayed start first means a restart never leaves
		// two loops or a stale Started call behind.
		Timing.KillCoroutines(_startSequence);
		Timing.KillCoroutines(_stopSequence);
		CancelInvoke("DelayedStartEvent");

		_startedTime = GameTime.Now;

		_startSequence = Timing.RunCoroutine(StartEvent_Sequence());

		// Invoke takes seconds, so GameTime.OneGameMinute scales the build minutes; Started fires
		// once the build phase has passed.
		Invoke("DelayedStartEvent", _buildTime * GameTime.OneGameMinute);
	}

	public void StopEvent()
	{
		Timing.KillCoroutines(_startSequence);
		Timing.KillCoroutines(_stopSequence);
		CancelInvoke("DelayedStartEvent");

		_stopSequence = Timing.RunCoroutine(StopEvent_Sequence());
	}

	void DelayedStartEvent()
	{
		OnStarted(this);
	}

	IEnumerator<float> StartEvent_Sequence()
	{
		InitializeEvent();

		float elapsedMinutes = 0f;

		while (elapsedMinutes < _buildTime + _duration)
		{
			elapsedMinutes = GameTime.GetMinutesSince(_startedTime);

			// The event counts as active only after the build phase, and stays so through the hold
			// phase.
			_isActive = elapsedMinutes > _buildTime;

			// If _buildTime is zero the division gives infinity or NaN before the clamp, so a zero
			// build time is treated as fully built.
			_normalizedBuildTime = _buildTime > 0f ? Mathf.Clamp01(elapsedMinutes / _buildTime) : 1f;

			float normalizedTimeOfDay = GameTime.Instance.NormalizedTime;

			UpdateLights(normalizedTimeOfDay);
			UpdateAmbient(normalizedTimeOfDay);
			UpdateSpecular();
			UpdateEffects();

			yield return 0f;
		}

		// Hold phase over: StopEvent kills this sequence's handle and starts the fade-out.
		StopEvent();
	}

	IEnumerator<float> StopEvent_Sequence()
	{
		CeaseEvent();

		float elapsedMinutes = 0f;

		while (elapsedMinutes < TotalEventMinutes)
		{
			elapsedMinutes = GameTime.GetMinutesSince(_startedTime);

			// Example: build 10, duration 20, dissipate 5; at 32.5 elapsed minutes, (32.5 - 30) /
			// 5 = 0.5, so the value is 0.5.
			_normalizedDissipateTime = 1f - Mathf.Clamp01((elapsedMinutes - _buildTime - _duration) / _dissipateTime);

			float normalizedTimeOfDay = GameTime.Instance.NormalizedTime;

			UpdateLights(normalizedTimeOfDay);
			UpdateAmbient(normalizedTimeOfDay);
			UpdateSpecular();
			UpdateEffects();

			yield return 0f;
		}

		CeaseSpecular();
		CeaseEffects();

		// Cleanup runs only after the fade-out completes; _hasStarted goes false last, so the
		// color getters return base colors from then on.
		AtmosphereStorm.Instance?.ClearWeatherEvent();

		this.gameObject.SetActive(false);

		_hasStarted = false;
	}


	/// <summary>
	/// Fading-in state is set before InitializeEffects, so NormalizedFadeValue starts at build
	/// progress 0.
	/// </summary>
	void InitializeEvent()
	{
		// Set the new weather event
		AtmosphereStorm.Instance?.SetWeatherEvent(this);

		// Activate it
		gameObject.SetActive(true);

		// It has started
		_hasStarted = true;

		// Fade on
		_fading = true;

		// Initialize normalized values
		_normalizedBuildTime = 0f;
		_normalizedDissipateTime = 1f;

		InitializeEffects();
	}

	/// <summary>
	/// Switches NormalizedFadeValue to the dissipate value, which starts at 1 so the fade-out
	/// begins from full strength, then raises Stopped.
	/// </summary>
	void CeaseEvent()
	{
		// Initialize normalized values
		_normalizedBuildTime = 0f;
		_normalizedDissipateTime = 1f;

		// No longer active
		_isActive = false;

		// Fade off
		_fading = false;

		OnStopped();
	}

	/// <summary>
	/// Tears down the sequences, effects and shader values only if the event had started; the storm
	/// is cleared and the object deactivated in every case.
	/// </summary>
	public void ResetEvent()
	{
		if (_hasStarted)
		{
			Timing.KillCoroutines(_startSequence);
			Timing.KillCoroutines(_stopSequence);
			CancelInvoke("DelayedStartEvent");
			CeaseEvent();
			CeaseSpecular();
			CeaseEffects();
		}

		AtmosphereStorm.Instance?.ClearWeatherEvent();

		// Deactivate it
		gameObject.SetActive(false);

		// It has not started
		_hasStarted = false;
	}

	/// <summary>
	/// Used after Load: progress is recomputed from the saved _startedTime, so the start sequence
	/// picks up mid-build or mid-hold, and a later time goes straight to fade-out after
	/// reinitializing. Started is not raised again here.
	/// </summary>
	public void ResumeEvent()
	{
		float elapsedMinutes = GameTime.GetMinutesSince(_startedTime);

		if (elapsedMinutes < _buildTime + _duration)
		{
			_startSequence = Timing.RunCoroutine(StartEvent_Sequence());
		}
		else if (elapsedMinutes >= _buildTime + _duration)
		{
			InitializeEvent();

			_stopSequence = Timing.RunCoroutine(StopEvent_Sequence());
		}
	}



	private void InitializeEffects()
	{
		for (int i = 0; i < _effects.Count; i++)
		{
			_effects[i].InitializeEffect(this);
		}
	}

	/// <summary>
	/// Effects receive fade-in progress during the start sequence and fade-out progress during the
	/// stop sequence.
	/// </summary>
	private void UpdateEffects()
	{
		for (int i = 0; i < _effects.Count; i++)
		{
			_effects[i].UpdateEffect(NormalizedFadeValue);
		}
	}

	private void CeaseEffects()
	{
		for (int i = 0; i < _effects.Count; i++)
		{
			_effects[i].Cease();
		}
	}

	private void UpdateLights(float normalizedTimeOfDay)
	{
		_sunColor = _sunColorGradient.Evaluate(normalizedTimeOfDay);
		_moonColor = _moonColorGradient.Evaluate(normalizedTimeOfDay);
	}

	private void UpdateAmbient(float normalizedTimeOfDay)
	{
		_sunColor = _sunColorGradient.Evaluate(normalizedTimeOfDay);
		_moonColor = _moonColorGradient.Evaluate(normalizedTimeOfDay);
		_ambientSkyColor = _ambientSkyColorGradient.Evaluate(normalizedTimeOfDay);
		_ambientGroundColor = _ambientGroundColorGradient.Evaluate(normalizedTimeOfDay);
	}

	private void UpdateSpecular()
	{
		if (!_affectSpecular) return;
		// The rain amount follows the fade, so the shader value rises and falls with the event.
		Shader.SetGlobalFloat("_AfsRainamount", 1f * NormalizedFadeValue);
		Shader.SetGlobalFloat("_AfsSpecPower", _specularPower);
	}

	private void CeaseSpecular()
	{
		if (!_affectSpecular) return;
		// Only events that set these globals reset them, to 0 and to the 1 that matches
		// _specularPower's default.
		Shader.SetGlobalFloat("_AfsRainamount", 0f);
		Shader.SetGlobalFloat("_AfsSpecPower", 1f);
	}

	/// <summary>
	/// Sun and moon colors are gated by _affectLights, ambient colors only by _hasStarted; at fade
	/// 0.25 the result is 75% base color and 25% event color.
	/// </summary>
	public Color GetSunColor(Color sunColor)
	{
		if (!_affectLights || !_hasStarted) return sunColor;

		return Color.Lerp(sunColor, _sunColor, NormalizedFadeValue);
	}

	public Color GetMoonColor(Color moonColor)
	{
		if (!_affectLights || !_hasStarted) return moonColor;

		return Color.Lerp(moonColor, _moonColor, NormalizedFadeValue);
	}

	public Color GetAmbientSkyColor(Color skyColor)
	{
		if (!_hasStarted) return skyColor;

		return Color.Lerp(skyColor, _ambientSkyColor, NormalizedFadeValue);
	}

	public Color GetAmbientGroundColor(Color groundColor)
	{
		if (!_hasStarted) return groundColor;

		return Color.Lerp(groundColor, _ambientGroundColor, NormalizedFadeValue);
	}

	/// <summary>
	/// Only start state is saved; colors and fade progress are rebuilt from _startedTime when
	/// ResumeEvent runs.
	/// </summary>
	public JObject Save()
	{
		JObject data = new JObject();

		data.AddField("HasStarted", JSerializer.Serialize(_hasStarted));
		data.AddField("StartTime", JSerializer.Serialize(_startTime));
		data.AddField("StartedTime", JSerializer.Serialize(_startedTime));

		return data;
	}

	public void Load(JObject data)
	{
		JObject start = data.GetField("HasStarted");
		JObject startedTime = data.GetField("StartedTime");
		JObject startTime = data.GetField("StartTime");

		// If any field is missing, Load leaves the event untouched.
		if (start == null || startedTime == null || startTime == null) return;

		_hasStarted = start.GetValue<bool>();
		_startTime = startTime.GetValue<float>();

		if (_hasStarted)
		{
			_startedTime = JSerializer.Deserialize<DateTime>(startedTime);

			ResumeEvent();
		}
		else
		{
			// An event that had not started is handed to AtmosphereStorm.NewWeatherEvent instead
			// of being resumed.
			AtmosphereStorm.Instance?.NewWeatherEvent(this);
		}
	}
}

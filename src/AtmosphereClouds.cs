/*
 * Chooses between a standard cloud shader and kode80 volumetric clouds based on the clouds quality
 * option, and animates both every frame. Volumetric clouds are used only when the graphics device
 * version starts with Direct3D 11; otherwise the volumetric object is deactivated and LoadOptions
 * falls back to OFF. LoadOptions runs in Start and again on each OptionsAppliedEvent. Each Update
 * sets cloud colors from game time and Atmosphere's ambient sky color, interpolates sun and
 * ambient scalars from angle keyframes sorted once in Start, and scrolls a global overcast texture
 * with the wind, while Atmosphere's SunsetEvent switches which light the volumetric clouds use.
 */
using UnityEngine;

using Prinelix;
using Prinelix.Events;
using kode80.Clouds;

public class AtmosphereClouds : MonoBehaviour
{
	[SerializeField]
	private Shader _standard;

	[SerializeField]
	private Shader _volumetric;

	[SerializeField]
	private Renderer _cloudsRenderer;

	[SerializeField]
	private Gradient _cloudColor;
	
	/// <summary>
	/// Scales the blend color before it multiplies the ambient sky color to form the volumetric
	/// cloud base color.
	/// </summary>
	[SerializeField]
	private float _cloudBaseColorMultiplier = 1f;

	[SerializeField]
	public Color _cloudBaseColorMultiplierBlendColor;

	/// <summary>
	/// Must stay sorted by angle for KeyFrameForAngle; Start sorts once, so an array replaced later
	/// needs SortKeyFrames again.
	/// </summary>
	public TimeOfDayKeyFrame[] keyFrames;

	[SerializeField]
	private Texture2D _overcastTexture;

	[SerializeField]
	private float _overcastTextureScale = 1f;

	[SerializeField]
	private float _overcastTextureSpeed = .2f;

	private Vector2 _overcastTextureDirection;
	
	private kode80Clouds _volumetricClouds;

	private bool _volumetricCloudsSupported;

	void Start()
	{
		_volumetricClouds = FindObjectOfType<kode80Clouds>();
		// A plain prefix test on the device version string; any other value counts as unsupported.
		_volumetricCloudsSupported = SystemInfo.graphicsDeviceVersion.StartsWith("Direct3D 11");

		if (_volumetricCloudsSupported)
		{
			// Inform Volumetric Clouds when it needs to update sunlight.
			Singleton<Atmosphere>.Instance.SunsetEvent += Atmosphere_SunsetEvent;
		}
		else
		{
			_volumetricClouds.gameObject.SetActive(false);
		}


		LoadOptions();
		// Reapplies the quality settings whenever options are applied; the listener is removed in
		// OnDestroy.
		EventManager.AddListener<OptionsAppliedEvent>(EventManager_OptionsApplied);

		SortKeyFrames();
	}

	void OnDestroy()
	{
		EventManager.RemoveListener<OptionsAppliedEvent>(EventManager_OptionsApplied);
		// Mirrors the subscription condition in Start and skips the removal when no Atmosphere
		// instance is left.
		if (_volumetricCloudsSupported && Singleton<Atmosphere>.Instance)
		{
			Singleton<Atmosphere>.Instance.SunsetEvent -= Atmosphere_SunsetEvent;
		}
	}

	private void EventManager_OptionsApplied(OptionsAppliedEvent e)
	{
		LoadOptions();
	}

	public void LoadOptions()
	{
		// Local co-op or unsupported hardware forces OFF whatever the option says, and any other
		// value falls to default and leaves the current settings untouched. Changing
		// sharedMaterial's shader affects every renderer that shares that material.
		switch (Renmelia.MPExtensions.IsLocalCoop(Game.Mode) || !_volumetricCloudsSupported ? Quality_VolumetricClouds.OFF : Options.GraphicsSettings.Clouds)
		{
			case Quality_VolumetricClouds.OFF:
				_volumetricClouds.enabled = false;
				_cloudsRenderer.sharedMaterial.shader = _standard;
				break;
			case Quality_VolumetricClouds.LOW:
				_volumetricClouds.enabled = true;
				_volumetricClouds.subPixelSize = kode80Clouds.SubPixelSize.Sub4x4;
				_volumetricClouds.maxIterations = 48;
				_cloudsRenderer.sharedMaterial.shader = _volumetric;
				break;
			case Quality_VolumetricClouds.MEDIUM:
				_volumetricClouds.enabled = true;
				_volumetricClouds.subPixelSize = kode80Clouds.SubPixelSize.Sub4x4;
				_volumetricClouds.maxIterations = 64;
				_cloudsRenderer.sharedMaterial.shader = _volumetric;
				break;
			case Quality_VolumetricClouds.HIGH:
				_volumetricClouds.enabled = true;
				_volumetricClouds.subPixelSize = kode80Clouds.SubPixelSize.Sub2x2;
				_volumetricClouds.maxIterations = 64;
				_cloudsRenderer.sharedMaterial.shader = _volumetric;
				break;
			default:
				break;
		}
	}

	private void Atmosphere_SunsetEvent()
	{
		// Called right after Atmosphere flips DayTime, so this picks the body that has just become
		// active.
		_volumetricClouds.sunLight = Singleton<Atmosphere>.Instance.DayTime ? Singleton<Atmosphere>.Instance.SunIlluminary.Light : Singleton<Atmosphere>.Instance.MoonIlluminary.Light;
	}

	void Update()
	{
		// Cloud Color.
		var color = _cloudColor.Evaluate(Singleton<GameTime>.Instance.NormalizedTime);
		_cloudsRenderer.sharedMaterial.SetColor("_CloudColor", color);

		UpdateVolumetricCloudsColors();
		UpdateVolumetricCloudsLighting();

		// Overcast layer.
		var overcastTextureOffset = (Vector2) Wind.Direction;
		// The offset grows with time since level load and speed along the wind direction. The
		// whole vector, tiling included, is divided by _overcastTextureScale, so scale 2 gives
		// tiling 0.5 and half the offset.
		overcastTextureOffset *= Time.timeSinceLevelLoad * _overcastTextureSpeed;
		Shader.SetGlobalVector("_OvercastTex_Coords", new Vector4(1, 1, overcastTextureOffset.x, overcastTextureOffset.y) * (1/_overcastTextureScale));
		// Altitude is clamped at zero before Pow, so the overcast value is zero while the sun
		// is below the horizon.
		Shader.SetGlobalFloat("_Overcast", Mathf.Pow(Mathf.Max(Singleton<Atmosphere>.Instance.Altitude, 0f), 0.3f));

		// Falls back to Unity's white texture when none is assigned, so shaders always have a
		// texture bound.
		Shader.SetGlobalTexture("_OvercastTex", _overcastTexture != null ? _overcastTexture : Texture2D.whiteTexture);
	}

	private void UpdateVolumetricCloudsColors()
	{
		if (!_volumetricCloudsSupported || !_volumetricClouds.enabled)
			return;

		_volumetricClouds.cloudTopColor = _cloudColor.Evaluate(Singleton<GameTime>.Instance.NormalizedTime);
		// RenderSettings.ambientSkyColor holds the value Atmosphere wrote in its last pre-cull, so
		// it already includes storm changes and underwater dimming.
		_volumetricClouds.cloudBaseColor = RenderSettings.ambientSkyColor * (_cloudBaseColorMultiplierBlendColor * _cloudBaseColorMultiplier);
	}

	private void UpdateVolumetricCloudsLighting()
	{
		if (!_volumetricCloudsSupported || !_volumetricClouds.enabled || keyFrames.Length < 1)
			return;

		// This is the sun's pitch in degrees as Unity reports it, between 0 and 360; the sun
		// always faces the atmosphere centre.
		var angle = Singleton<Atmosphere>.Instance.SunIlluminary.Transform.localEulerAngles.x;
		var keyFrameBelow = KeyFrameBelowAngle(angle);
		var keyFrameAbove = KeyFrameAboveAngle(angle);

		var range = keyFrameAbove.angle - keyFrameBelow.angle;
		// Outside the keyframe span both lookups return the same end frame, so range is zero and
		// the 0.5 sample yields that frame's values. With frames at 10° and 30° and an angle of
		// 15°, the sample is 0.25, a quarter of the way toward the 30° frame.
		var rangeSample = range == 0 ? 0.5f : (angle - keyFrameBelow.angle) / range;

		_volumetricClouds.sunScalar = Mathf.Lerp(keyFrameBelow.SunScalar, keyFrameAbove.SunScalar, rangeSample);
		_volumetricClouds.ambientScalar = Mathf.Lerp(keyFrameBelow.AmbientScalar, keyFrameAbove.AmbientScalar, rangeSample);
	}

	public void SortKeyFrames()
	{
		System.Array.Sort(keyFrames, (a, b) => a.angle.CompareTo(b.angle));
	}

	private TimeOfDayKeyFrame KeyFrameBelowAngle(float angle)
	{
		return KeyFrameForAngle(angle, false);
	}

	private TimeOfDayKeyFrame KeyFrameAboveAngle(float angle)
	{
		return KeyFrameForAngle(angle, true);
	}

	/// <summary>
	/// Clamps to the first or last frame outside the span; inside it, the method scans for the
	/// first adjacent pair enclosing the angle and returns its lower or upper frame. An angle equal
	/// to an inner frame matches the pair ending at that frame first. It returns null only for an
	/// empty array, which UpdateVolumetricCloudsLighting rules out beforehand.
	/// </summary>
	private TimeOfDayKeyFrame KeyFrameForAngle(float angle, bool findGreaterThan)
	{
		if (keyFrames.Length > 0)
		{
			// First
			var first = keyFrames[0];

			// Last
			var last = keyFrames[keyFrames.Length - 1];

			// before first
			if (angle <= first.angle)
			{
				return first;
			}

			// after last
			if (angle >= last.angle)
			{
				return last;
			}

			for (int i = 0; i < keyFrames.Length; i++)
			{
				first = keyFrames[i];
				last = i < (keyFrames.Length - 1) ? keyFrames[i + 1] : first;

				if (angle >= first.angle && angle <= last.angle)
				{
					return findGreaterThan ? last : first;
				}
			}
		}

		return null;
	}
}

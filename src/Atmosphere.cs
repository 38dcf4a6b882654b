/*
 * Drives the day-night sky. It is a singleton that places the sun and moon lights around itself
 * from game time and a fixed day of year. It switches which of the two is lit, raises SunsetEvent
 * whenever day turns to night or back, and redraws a 512x512 lookup texture that shaders read as
 * _SkyMap. Awake builds the 3D inscatter volume, the lookup target and its material, which Update
 * and OnDestroy rely on, and Start hooks Camera.onPreCull. Update runs only when CheckUpdate
 * allows, while the pre-cull handler runs for each main or player camera render, recolors the
 * lights and ambient RenderSettings for storms and underwater views, and recentres this object
 * under that camera for the next position update.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

using Prinelix;
using Prinelix.Events;
using Prinelix.Utilities;

public class Atmosphere : Singleton<Atmosphere>
{
	/// <summary>
	/// One light source with an optional visible body, a peak intensity and a color gradient
	/// sampled by normalized game time. Atmosphere writes CurrentIntensity on each position update
	/// and reads it back as the base for underwater dimming.
	/// </summary>
	[Serializable]
	public class Illuminary
	{
		[SerializeField]
		private GameObject _gameObject;

		private Transform _transform;

		public Light Light;

		public Renderer Renderer;

		/// <summary>
		/// Peak intensity, reached once the body is far enough past the horizon; the ramp toward it
		/// is computed in CalculateIlluminaryPositions.
		/// </summary>
		[SerializeField]
		[Range(0, 8)]
		private float _intensity;

		private float _currentIntensity;

		[SerializeField]
		private Gradient _gradient;

		public GameObject GameObject
		{
			get
			{
				return (_gameObject);
			}
		}

		public Transform Transform
		{
			get
			{
				// Unity's boolean test on objects also treats a destroyed Transform as missing, so
				// in that case the cache is refilled from _gameObject as well.
				if (!_transform)
				{
					_transform = _gameObject.transform;
				}
				return (_transform);
			}
		}

		public float Intensity
		{
			get
			{
				return (_intensity);
			}
		}

		public float CurrentIntensity
		{
			set
			{
				_currentIntensity = value;
			}
			get
			{
				return (_currentIntensity);
			}
		}

		public Gradient Gradient
		{
			get
			{
				return (_gradient);
			}
		}

		/// <summary>
		/// Light must be assigned; Renderer may be null, for a source with no visible body.
		/// </summary>
		public void Enable()
		{
			Light.enabled = true;
			if (Renderer != null)
			{
				Renderer.enabled = true;
			}
		}

		public void Disable()
		{
			Light.enabled = false;
			if (Renderer != null)
			{
				Renderer.enabled = false;
			}
		}
	}

	/// <summary>
	/// Day of the year fed to the declination and solar-time terms; 180 gives a declination sine
	/// argument of about 1.69 rad, so declination is about 0.406 rad.
	/// </summary>
	private float _date = 180;

	[SerializeField]
	private Illuminary _sunIlluminary;

	[SerializeField]
	private Illuminary _moonIlluminary;

	[SerializeField]
	private MeshRenderer _skyDome;

	/// <summary>
	/// Passed unchanged to materials as _MieG and resent on every update that passes CheckUpdate,
	/// so edits take effect without reloading.
	/// </summary>
	[Range(0, 1)]
	[SerializeField]
	private float _mieG = 0.85f;

	/// <summary>
	/// True while the sun's altitude is above zero; it starts false, so the first position update
	/// with the sun up flips it and raises SunsetEvent.
	/// </summary>
	private bool _dayTime;

	private float _latitude;

	private float _longitude;

	/// <summary>
	/// Zenith angle of the sun in radians: 0 with the sun straight overhead, π/2 on the horizon.
	/// </summary>
	private float _theta;

	/// <summary>
	/// Set in Awake to 99% of the sky dome's x scale, keeping both bodies just inside that scale.
	/// </summary>
	private float _sunOrbitRadius;

	/// <summary>
	/// Sun elevation in radians, equal to π/2 minus _theta; positive by day, negative at night, and
	/// read by AtmosphereClouds for its overcast value.
	/// </summary>
	private float _altitude;

	/// <summary>
	/// Evaluated at normalized time both as the lookup shader's _PolarisingColor and as a
	/// per-channel multiplier on the ambient sky color.
	/// </summary>
	[SerializeField]
	private Gradient _skyColorPolariser;

	[SerializeField]
	private Gradient _ambientSkyColorGradient;

	[SerializeField]
	private Gradient _ambientGroundColorGradient;

	[SerializeField]
	private Gradient _ambientUnderwaterGroundColorGradient;
	
	[SerializeField]
	[HideInInspector]
	private Texture2D _transmittance;

	[SerializeField]
	[HideInInspector]
	private Texture2D _inscatter;

	/// <summary>
	/// Volume built from _inscatter in Awake; this, not the 2D strip, is what materials receive as
	/// _Inscatter, and it is destroyed in OnDestroy.
	/// </summary>
	private Texture3D _inscatterEncoded;

	[SerializeField]
	[HideInInspector]
	private Texture2D _irradiance;

	/// <summary>
	/// Replaced in Awake by a 512x512 half-float target with automatic mipmaps, overwriting any
	/// serialized reference.
	/// </summary>
	[SerializeField]
	private RenderTexture _atmosphereLookupTexture;


	private Material _atmosphereLookupMaterial;

	private Color _ambientLightColor;

	private Color _ambientGroundColor;

	// Public Properties

	public Illuminary SunIlluminary
	{
		get { return _sunIlluminary; }
	}

	public Illuminary MoonIlluminary
	{
		get { return _moonIlluminary; }
	}

	public Illuminary CurrentIlluminary
	{
		get { return (_dayTime ? _sunIlluminary : _moonIlluminary); }
	}

	public bool DayTime
	{
		get { return _dayTime; }
	}

	public float Altitude
	{
		get { return _altitude; }
	}

	public Gradient AmbientGroundColorGradient
	{
		get { return _ambientGroundColorGradient; }
	}

	public Gradient AmbientUnderwaterGroundColorGradient
	{
		get { return _ambientUnderwaterGroundColorGradient; }
	}

	public Texture2D Transmittance
	{
		get { return (_transmittance); }
	}

	public Texture2D Inscatter
	{
		get { return (_inscatter); }
	}

	public Texture2D Irradiance
	{
		get { return (_irradiance); }
	}

	/// <summary>
	/// Throttles Update. Above medium shadow quality every frame passes; otherwise an update runs
	/// only once game time has moved at least MilitaryTimeDiffToUpdate since the last one. PingPong
	/// folds the difference into 0–24 symmetrically, so going back 0.01 counts like going forward
	/// 0.01. With the default 0.005, a step from 12.000 to 12.004 returns false and keeps the
	/// stored time, so the gap grows until 12.005 passes.
	/// </summary>
	private bool CheckUpdate()
	{
		if (Options.GraphicsSettings.ShadowQuality > Quality_Shadows.MEDIUM)
			return true;

		var time = Singleton<GameTime>.Instance.MilitaryTime;
		// The negative starting value marks that no update has happened yet, so the first call
		// always passes.
		if (_lastUpdatedTime < 0f)
		{
			_lastUpdatedTime = time;
			return true;
		}

		if (Mathf.PingPong(time - _lastUpdatedTime, 24f) >= MilitaryTimeDiffToUpdate)
		{
			_lastUpdatedTime = time;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Minimum change of GameTime.MilitaryTime between updates when shadow quality is medium or
	/// lower.
	/// </summary>
	[Range(0, 0.1f)]
	[SerializeField]
	public float MilitaryTimeDiffToUpdate = 0.005f;

	private float _lastUpdatedTime = -1f;

	/// <summary>
	/// Raised on every change of DayTime, sunrise as well as sunset; DayTime already holds the new
	/// value when handlers run.
	/// </summary>
	public event EmptyEventHandler SunsetEvent;

	protected virtual void OnSunsetEvent()
	{
		if (SunsetEvent != null)
		{
			SunsetEvent();
		}
	}

	/// <summary>
	/// Order matters here: the 3D inscatter volume must exist before CreateBRDFMaterial and
	/// SetMaterialUniforms run, because both hand _inscatterEncoded to materials.
	/// </summary>
	void Awake()
	{
		_sunOrbitRadius = _skyDome.transform.localScale.x * 0.99f;

		// Create a 3D LUT.
		_inscatterEncoded = ConvertLookUpTable(_inscatter);

		_atmosphereLookupTexture = CreateBRDFTexture();

		_atmosphereLookupMaterial = CreateBRDFMaterial();

		SetStaticShaderUniforms();

		// @note: This is sufficient as long as we use the same atmosphere parameters accross the whole scene.
		SetMaterialUniforms(_skyDome.sharedMaterial);

		// Trilight mode makes Unity use the separate sky, equator and ground colors written by
		// CalculateAmbientColor.
		RenderSettings.ambientMode = AmbientMode.Trilight;

		RenderSettings.ambientIntensity = 1f;
	}

	/// <summary>
	/// Stores the new target in _atmosphereLookupTexture as well as returning it; mipmaps are
	/// regenerated automatically after each render into it.
	/// </summary>
	public RenderTexture CreateBRDFTexture()
	{
		const int BRDF_TEXTURE_SIZE = 512;

		_atmosphereLookupTexture = new RenderTexture(BRDF_TEXTURE_SIZE, BRDF_TEXTURE_SIZE, 0, RenderTextureFormat.ARGBHalf);
		_atmosphereLookupTexture.filterMode = FilterMode.Bilinear;
		_atmosphereLookupTexture.useMipMap = true;
		_atmosphereLookupTexture.autoGenerateMips = true;

		return _atmosphereLookupTexture;
	}

	/// <summary>
	/// Returns null and logs an error when the shader is not found; otherwise the new material
	/// already carries the atmosphere uniforms.
	/// </summary>
	public Material CreateBRDFMaterial()
	{
		var shader = Shader.Find("BravaNia/Atmosphere/Atmosphere BRDF");
		if (shader != null)
		{
			var material = new Material(shader);
			SetMaterialUniforms(material);
			return (material);
		}

		Debug.LogError("Atmosphere::Start: Atmosphere BRDF Shader could not be found.");

		return (null);
	}

	private void Start()
	{
		// The handler fires for every camera render while this object lives and filters the
		// cameras itself; it is removed again in OnDestroy.
		Camera.onPreCull += Camera_OnPreCull;
	}

	/// <summary>
	/// Releases the lookup material, the lookup render texture and the 3D inscatter volume made in
	/// Awake.
	/// </summary>
	protected override void OnDestroy()
	{
		BravaNia.Destroy(_atmosphereLookupMaterial);

		BravaNia.Destroy(_atmosphereLookupTexture);

		BravaNia.Destroy(_inscatterEncoded);

		Camera.onPreCull -= Camera_OnPreCull;

		base.OnDestroy();
	}

	// Used to adjust ambient/illuminator and cloud coloring for underwater settings.
	private void Camera_OnPreCull(Camera camera)
	{
		// Only renders by cameras tagged MainCamera or PlayerCamera continue. The work is redone
		// per render, so underwater tinting follows the camera about to draw.
		if (camera == null || !camera.CompareTag("MainCamera") && !camera.CompareTag("PlayerCamera"))
			return;

		// Update places the sun and moon relative to this position, so they track the camera
		// horizontally.
		ClampSkyPosition(camera.transform.position);

		// Compute Light Source Colors.
		CalculateIlluminaryColors(camera);

		// Compute Ambient Light.
		CalculateAmbientColor(camera);
	}

	/// <summary>
	/// Converts a unwrapped 3D look-up table composed of 2D slices into a volumetric Texture3D object.
	/// </summary>
	public static Texture3D ConvertLookUpTable(Texture2D texture)
	{
		if (texture)
		{
			// Height must equal the floor of the square root of the width, as in 256x16; otherwise
			// null is returned with a warning.
			if (texture.height != Mathf.FloorToInt(Mathf.Sqrt(texture.width)))
			{
				Debug.LogWarning("Atmosphere::ConvertLookUpTable: The given 2D texture " + texture.name + " cannot be used as a 3D LUT.");
				return (null);
			}

			// Width and depth are fixed at 16, so the slices lie side by side in one strip and
			// slice z starts at column 16·z. For x=3, y=2, z=5 with height 16, the source index is
			// 3 + 2·256 + 5·16 = 595 (row 2, column 83) and the target index is 3 + 2·16 + 5·16·16
			// = 1315.
			var width = 16;
			var height = texture.height;
			var depth = 16;
			var pixels = texture.GetPixels();
			var converted = new Color[pixels.Length];
			for (var z = 0; z < width; z++)
			{
				for (var y = 0; y < height; y++)
				{
					for (var x = 0; x < depth; x++)
					{
						converted[x + (y * width) + (z * width * height)] = pixels[x + (y * width * depth) + (z * width)];
					}
				}
			}

			// No mipmaps, clamped edges and bilinear filtering; Apply uploads the pixels to the
			// GPU.
			var texture3D = new Texture3D(width, height, depth, TextureFormat.ARGB32, false);
			texture3D.wrapMode = TextureWrapMode.Clamp;
			texture3D.filterMode = FilterMode.Bilinear;
			texture3D.SetPixels(converted);
			texture3D.Apply();

			return (texture3D);
		}

		// A missing texture also yields null, so materials then receive null for _Inscatter.
		Debug.LogError("Atmosphere::ConvertLookUpTable(): Couldn't load 3D LUT texture. Texture3D will be disabled.");

		return (null);
	}

	/// <summary>
	/// Sets all shader properties that won't need to be updated per-frame.
	/// </summary>
	private void SetStaticShaderUniforms()
	{
		// Seeded from the world seed as read during Awake, so a given world always yields the same
		// _RandomSeed, scaled by 1000.
		var random = new SharpNeatLib.Maths.FastRandom(StrandedWorld.WORLD_SEED);
		var randomSeed = (float) (random.NextDouble() * 1000d);
		Shader.SetGlobalFloat("_RandomSeed", randomSeed);

		Shader.SetGlobalFloat("_SkyFade", 0);
		Shader.SetGlobalFloat("_StormFade", 0);
	}


	/// <summary>
	/// Sets all shader properties needing to be updated per-frame.
	/// </summary>
	private void SetDynamicShaderUniforms()
	{
		// The sun color is converted to linear space before upload; the light carries the gradient
		// or storm color set in the last pre-cull.
		Shader.SetGlobalColor("_SunColor", _sunIlluminary.Light.color.linear);
		Shader.SetGlobalFloat("_SunIntensity", _sunIlluminary.Light.intensity);

		Shader.SetGlobalVector("_SunPosition", _sunIlluminary.Transform.position);
		// Each body looks at the atmosphere centre, so its negated forward vector points from the
		// centre toward the body.
		Shader.SetGlobalVector("_SunDirection", _sunIlluminary.Transform.forward * -1);
		Shader.SetGlobalVector("_MoonDirection", _moonIlluminary.Transform.forward * -1);
	}

	/// <summary>
	/// Sets the specified material's atmosphere shader uniform properties.
	/// </summary>
	public void SetMaterialUniforms(Material material)
	{
		// Null is tolerated because CreateBRDFMaterial returns null when its shader is missing.
		if (material == null)
		{
			return;
		}

		material.SetTexture("_Transmittance", _transmittance);
		material.SetTexture("_Inscatter", _inscatterEncoded);
		material.SetTexture("_Irradiance", _irradiance);

		material.SetFloat("_MieG", _mieG);

		material.SetFloat("Rg", 6360000.0f);
		material.SetFloat("Rt", 6420000.0f);
		material.SetFloat("Rl", 6421000.0f);

		// RES_R, RES_MU and RES_MU_S equal the 16 used for each axis of the volume built by
		// ConvertLookUpTable.
		material.SetFloat("RES_R", 16f);
		material.SetFloat("RES_MU", 16f);
		material.SetFloat("RES_MU_S", 16f);
		material.SetFloat("RES_NU", 1f);
	}

	private void ClampSkyPosition(Vector3 position)
	{
		// Only the vertical component is dropped; the object keeps the camera's x and z.
		var clampedCamPos = position;
		clampedCamPos.y = 0;
		transform.position = clampedCamPos;
	}

	/// <summary>
	/// Positions come first so the direction uniforms reflect the new placement, and materials are
	/// refreshed before the lookup texture is redrawn. When CheckUpdate fails, none of this runs
	/// and the previous lookup texture and light state stay in use.
	/// </summary>
	void Update()
	{
		if (!CheckUpdate())
			return;

		// Compute Sun/Moon Positions.
		CalculateIlluminaryPositions();

		SetDynamicShaderUniforms();
		SetMaterialUniforms(_skyDome.sharedMaterial);
		SetMaterialUniforms(_atmosphereLookupMaterial);
		ComputeAtmosphereLookupTexture(_atmosphereLookupMaterial, Singleton<GameTime>.Instance.NormalizedTime);
	}

	public void ComputeAtmosphereLookupTexture(Material lookupMaterial, float normalizedTime)
	{
		lookupMaterial.SetColor("_PolarisingColor", _skyColorPolariser.Evaluate(normalizedTime));

		// With a null source, the lookup material alone fills all 512x512 texels.
		Graphics.Blit(null, _atmosphereLookupTexture, lookupMaterial);

		// Make the lut accessible by our other shaders.
		Shader.SetGlobalTexture("_SkyMap", _atmosphereLookupTexture);
	}

	/// <summary>
	/// Places the sun and moon on a sphere around this object from latitude, longitude, day of year
	/// and GameTime.MilitaryTime. It then picks the lit body, sets its intensity and flips DayTime.
	/// 0.2617994 is π/12, radians per hour, and 3.8197186 is 12/π, hours per radian.
	/// </summary>
	private void CalculateIlluminaryPositions()
	{
		// Latitude in radians, converted from degrees.
		var LATITUDE = Mathf.Deg2Rad * _latitude;
		var sinLat = Mathf.Sin(LATITUDE);
		var cosLat = Mathf.Cos(LATITUDE);

		var LONGITUDE = Mathf.Deg2Rad * _longitude;

		// Calculate the declination of the sun for the given day of the year.
		// Day is range of 0 - 365.
		var DECLINATION_OF_THE_SUN = 0.4093f * Mathf.Sin(0.017073873f * (_date - 81f));
		var sinDecl = Mathf.Sin(DECLINATION_OF_THE_SUN);
		var cosDecl = Mathf.Cos(DECLINATION_OF_THE_SUN);

		// Calculate time zone.
		var timezone = (int) (_longitude / 15f);
		// The integer cast truncates toward zero: longitude 40 gives zone 2 (0.5236 rad), and
		// longitude −40 gives −2.
		var meanZoneTimeInRadians = 0.2617994f * timezone;

		// Calculate mean solar time.
		var localTime = Singleton<GameTime>.Instance.MilitaryTime;
		var meanSolarTimeInHours = localTime + 0.17f * Mathf.Sin(0.03369f * (_date - 80)) - 0.129f * Mathf.Sin(0.017699113f * (_date - 8)) + 3.8197186f * (meanZoneTimeInRadians - LONGITUDE);
		var meanSolarTimeInRadians = 0.2617994f * meanSolarTimeInHours;
		var sinSolarTime = Mathf.Sin(meanSolarTimeInRadians);
		var cosSolarTime = Mathf.Cos(meanSolarTimeInRadians);

		// Calculate solar altitude angle, measured from the horizon.
		var ALTITUDE_ANGLE = Mathf.Asin(sinLat * sinDecl - cosLat * cosDecl * cosSolarTime);
		// At latitude 0 the altitude reduces to asin(−cos(decl)·cos(solar time)). Solar time 12 h
		// (π rad) with declination 0.406 gives π/2 − 0.406 ≈ 1.16 rad above the horizon, and 0 h
		// gives the same angle below it.
		var x = -cosDecl * sinSolarTime;
		var y = cosLat * sinDecl - sinLat * cosDecl * cosSolarTime;

		// Calculate solar/zenith angle.
		_theta = (0.5f*Mathf.PI - ALTITUDE_ANGLE);

		// Declaring solar azimuth, measured from due north at sea level.
		var AZIMUTH = Mathf.Atan2(x, y);

		// Calculate sun position in world space.
		_sunIlluminary.Transform.position = transform.position + transform.rotation * SphericalToCartesian(_sunOrbitRadius, _theta, AZIMUTH);
		_sunIlluminary.Transform.LookAt(transform.position);

		// Moon is diametrically opposed to the sun.
		_moonIlluminary.Transform.position = transform.position + transform.rotation * SphericalToCartesian(_sunOrbitRadius, _theta + Mathf.PI, AZIMUTH);
		_moonIlluminary.Transform.LookAt(transform.position);

		// Calculate the sun's altitude/elevation angle.
		_altitude = (0.5f*Mathf.PI - _theta);

		// The sun ramps from 0 to its Intensity over the first 1° of altitude, and the moon over
		// the first 12° below the horizon. At 0.5° the sun gets half its Intensity; at −6° the
		// moon gets half of its own.
		const float _noonToDawnInRadians = Mathf.Deg2Rad;
		const float _noonToDuskInRadians = 12f * Mathf.Deg2Rad;
		// Taking the absolute value lets the same measure drive the moon ramp while altitude is
		// negative.
		var timeToNoonInRadians = Mathf.Abs(_altitude);
		if (_altitude > 0)
		{
			_sunIlluminary.Enable();
			_moonIlluminary.Disable();

			var intensity = Mathf.Lerp(0f, _sunIlluminary.Intensity, timeToNoonInRadians / _noonToDawnInRadians);
			_sunIlluminary.CurrentIntensity = timeToNoonInRadians < _noonToDawnInRadians ? intensity : _sunIlluminary.Intensity;
			_sunIlluminary.Light.intensity = _sunIlluminary.CurrentIntensity;

			// _dayTime changes before OnSunsetEvent runs, so handlers read the new DayTime.
			if (!_dayTime)
			{
				_dayTime = true;
				OnSunsetEvent();
			}
		}
		else
		{
			_moonIlluminary.Enable();
			_sunIlluminary.Disable();

			var intensity = Mathf.Lerp(0f, _moonIlluminary.Intensity, timeToNoonInRadians / _noonToDuskInRadians);
			_moonIlluminary.CurrentIntensity = timeToNoonInRadians < _noonToDuskInRadians ? intensity : _moonIlluminary.Intensity;
			_moonIlluminary.Light.intensity = _moonIlluminary.CurrentIntensity;

			if (_dayTime)
			{
				_dayTime = false;
				OnSunsetEvent();
			}

		}
	}

	private void CalculateIlluminaryColors(Camera camera)
	{
		var underwater = Cameras.IsUnderwater(camera.transform);
		var normalizedTime = Singleton<GameTime>.Instance.NormalizedTime;
		var sunColor = _sunIlluminary.Gradient.Evaluate(normalizedTime);
		var moonColor = _moonIlluminary.Gradient.Evaluate(normalizedTime);

		// Adjust light source coloring to accommodate for underwater and atmospheric events.
		var atmosphereStorm = Singleton<AtmosphereStorm>.Instance;
		var storm = atmosphereStorm != null ? atmosphereStorm.CurrentWeatherEvent : null;
		// Storm colors replace the gradient colors only once the current weather event has
		// started.
		if (storm != null && storm.HasStarted)
		{
			sunColor = storm.GetSunColor(sunColor);
			moonColor = storm.GetMoonColor(moonColor);
		}

		// Light colors are rewritten from the gradients on every call, so the underwater tint
		// below never compounds across frames.
		_sunIlluminary.Light.color = sunColor;
		_moonIlluminary.Light.color = moonColor;

		// Adjust content only visible to the player's direct line of sight in the ocean.
		if (underwater)
		{
			// With BelowVisibility 20 the range is 30. A camera at y 0 keeps full color and
			// intensity. At y −15 it gets a 50/50 mix with the color multiplied by (0.5, 0.9, 1)
			// and half of CurrentIntensity. At −30 or deeper it gets the full tint and zero
			// intensity.
			var fadeRange = Singleton<CetoSettings>.Instance.BelowVisibility * 1.5f;

			// Amount to reduce brightness by when the camera is just above sea level but still within the fade range.
			var intensity = Mathf.Clamp01((camera.transform.position.y + fadeRange) / fadeRange);
			CurrentIlluminary.Light.color = Color.Lerp(CurrentIlluminary.Light.color * new Color(0.5f, 0.9f, 1), CurrentIlluminary.Light.color, intensity);
			// This scales CurrentIntensity rather than the light's present intensity, so repeated
			// renders do not keep dimming it.
			CurrentIlluminary.Light.intensity = CurrentIlluminary.CurrentIntensity * intensity;
		}
	}

	private void CalculateAmbientColor(Camera camera)
	{
		// Check if the camera is submerged in the ocean for adjusting the ambient color calculation.
		var underwater = Cameras.IsUnderwater(camera.transform);
		var normalizedTime = Singleton<GameTime>.Instance.NormalizedTime;
		// Color multiplication is per channel, so the polariser filters the sky gradient channel
		// by channel.
		_ambientLightColor = _ambientSkyColorGradient.Evaluate(normalizedTime) * _skyColorPolariser.Evaluate(normalizedTime);
		_ambientGroundColor = underwater ? _ambientUnderwaterGroundColorGradient.Evaluate(normalizedTime) : _ambientGroundColorGradient.Evaluate(normalizedTime);

		// Adjust the ambient lighting to accommodate atmospheric events occurring at the moment.
		var storm = Singleton<AtmosphereStorm>.Instance != null ? Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent : null;
		if (storm != null && storm.HasStarted)
		{
			_ambientLightColor = storm.GetAmbientSkyColor(_ambientLightColor);
			_ambientGroundColor = storm.GetAmbientGroundColor(_ambientGroundColor);
		}

		// Adjust ambient lighting based on submerged conditions.
		if (underwater)
		{
			// Scale ambient coloring based on proximity to the surface of the water.
			var fadeRange = Singleton<CetoSettings>.Instance.BelowVisibility * 1.5f;
			// This is the same depth fade as in CalculateIlluminaryColors; at or below −fadeRange
			// both ambient colors go black.
			var intensity = Mathf.Clamp01((camera.transform.position.y + fadeRange) / fadeRange);
			_ambientLightColor *= intensity;
			_ambientGroundColor *= intensity;
		}

		// RenderSettings.ambientLight is the same value as ambientSkyColor, which AtmosphereClouds
		// reads for its volumetric base color. The equator color lies 60% of the way from ground
		// toward sky.
		RenderSettings.sun = CurrentIlluminary.Light;
		RenderSettings.ambientLight = _ambientLightColor;
		RenderSettings.ambientEquatorColor = Color.Lerp(_ambientGroundColor, _ambientLightColor, 0.6f);
		RenderSettings.ambientGroundColor = _ambientGroundColor;
	}

	/// <summary>
	/// Y is up and theta is measured from +Y, so theta 0 gives (0, r, 0) and theta π/2 lies in the
	/// horizontal plane; phi turns from +X toward +Z. The result is local and is rotated by the
	/// caller using this transform's rotation.
	/// </summary>
	private Vector3 SphericalToCartesian(float radius, float theta, float phi)
	{
		var sinTheta = Mathf.Sin(theta);
		var cosTheta = Mathf.Cos(theta);
		var sinPhi = Mathf.Sin(phi);
		var cosPhi = Mathf.Cos(phi);

		var result = Vector3.zero;
		result.x = radius * sinTheta * cosPhi;
		result.y = radius * cosTheta;
		result.z = radius * sinTheta * sinPhi;

		return (result);
	}
}

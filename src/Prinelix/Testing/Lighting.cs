/*
 * Drives a skydome's sun, moon, ambient light and scattering shader inputs from a time of day in
 * hours. Awake caches transforms, sizes the light orbit from the dome's scale, repacks the
 * inscatter texture into a 3D texture and binds textures and constants to the dome's material.
 * Each Update then recentres the dome under the camera, lets the keypad shift time, samples
 * ambient colour, places both lights from a solar-position calculation, sets their intensity and
 * colour, and publishes sun and moon data as global shader values.
 */
using System;
using UnityEngine;

namespace Prinelix.Testing
{
    public class Lighting : MonoBehaviour
	{
		public Light SunIlluminary => _sunIlluminary;

		public Light MoonIlluminary => _moonIlluminary;

		/// <summary>
		/// Hours in the range 0 to 24; the setter does not clamp, only AdvanceTimeOfDay wraps.
		/// </summary>
		public float TimeOfDay
		{
			get
			{
				return _timeOfDay;
			}
			set
			{
				_timeOfDay = value;
			}
		}

		public Gradient AmbientGroundColorGradient
		{
			get
			{
				return _ambientGroundColorGradient;
			}
			set
			{
				_ambientGroundColorGradient = value;
			}
		}

		public Texture2D Transmittance
		{
			get
			{
				return _transmittance;
			}
			set
			{
				_transmittance = value;
			}
		}

		public Texture2D Inscatter
		{
			get
			{
				return _inscatter;
			}
			set
			{
				_inscatter = value;
			}
		}

		public Texture2D Irradiance
		{
			get
			{
				return _irradiance;
			}
			set
			{
				_irradiance = value;
			}
		}

		/// <summary>
		/// Saved with the component but hidden in the inspector; starts at noon.
		/// </summary>
		[SerializeField][HideInInspector]
		private float _timeOfDay = 12f;


		[SerializeField]
		private Light _sunIlluminary;


		[SerializeField]
		private Light _moonIlluminary;


		[SerializeField]
		private float _sunLightIntensity;


		[SerializeField]
		private float _moonLightIntensity;


		[SerializeField]
		private Gradient _sunLightColorGradient;


		[SerializeField]
		private Gradient _moonLightColorGradient;


		private float _latitude;


		private float _longitude;


		/// <summary>
		/// Day count used by the declination and solar-time terms of CalculateSunAndMoonPosition.
		/// </summary>
		private float _date = 180f;


		/// <summary>
		/// Set in Awake to 0.999 of the dome's x scale, so both lights sit just inside the dome.
		/// </summary>
		private float _sunOrbitRadius;


		private float _altitude;


		[SerializeField]
		private Gradient _ambientGroundColorGradient;


		[SerializeField]
		private ReflectionProbe _environmentReflectionProbe;


		private Material _skydomeMaterial;


		[SerializeField]
		private Texture2D _transmittance;


		[SerializeField]
		private Texture2D _inscatter;


		/// <summary>
		/// Built from _inscatter by ConvertLookUpTable and bound to the material as "_Inscatter".
		/// </summary>
		private Texture3D _inscatterEncoded;


		[SerializeField]
		private Texture2D _irradiance;


		[SerializeField]
		private Texture2D _ambientLUT;


		private Color _ambientLightColor;


		private Transform _transform;


		private Transform _mainCameraTransform;


		private void Awake()
		{
			_transform = base.GetComponent<Transform>();
			// Camera.main must exist when Awake runs, since ClampSkyPosition reads this transform
			// every frame.
			_mainCameraTransform = Camera.main.GetComponent<Transform>();
			_sunOrbitRadius = _transform.localScale.x * 0.999f;
			// Must run before InitializeMaterial so the material receives the 3D inscatter texture
			// rather than nothing.
			ConvertLookUpTable(this._inscatter);
			InitializeShaders();
			_sunIlluminary.shadowStrength = 0.98f;
			_moonIlluminary.shadowStrength = 0.98f;
			RenderSettings.ambientIntensity = 1f;
			// The reflection probe is switched on only on Direct3D 11 devices;
			// CalculateSunAndMoonColor checks activeSelf before touching it.
			if (SystemInfo.graphicsDeviceVersion.StartsWith("Direct3D 11"))
			{
				_environmentReflectionProbe.gameObject.SetActive(value: true);
			}
			_skydomeMaterial = GetComponent<Renderer>().sharedMaterial;
			InitializeMaterial(_skydomeMaterial);
		}

		private void ConvertLookUpTable(Texture2D texture)
		{
			if (texture)
			{
				// Height must equal floor(sqrt(width)): a 256x16 texture passes, 256x15 is
				// rejected with a warning.
				if (texture.height != Mathf.FloorToInt(Mathf.Sqrt(texture.width)))
				{
					Debug.LogWarning("Atmosphere::ConvertLookUpTable(): The given 2D texture " + texture.name + " cannot be used as a 3D LUT.");
					return;
				}
				int width = 16;
				int height = texture.height;
				int depth = 16;
				Color[] pixels = texture.GetPixels();
				Color[] texels = new Color[pixels.Length];
				// The source holds 16 slices of 16 texels side by side in each row, so a row spans
				// width*depth texels; with height 16, texel i=5, j=3, k=2 is read from
				// 5+3*256+2*16=805 and written to 5+3*16+2*256=565.
				for (int i = 0; i < width; i++)
				{
					for (int j = 0; j < height; j++)
					{
						for (int k = 0; k < depth; k++)
						{
							texels[i + j * width + k * width * height] = pixels[i + j * width * depth + k * width];
						}
					}
				}
				// Any earlier 3D texture is destroyed before it is replaced.
				if (_inscatterEncoded)
				{
					UnityEngine.Object.DestroyImmediate(_inscatterEncoded);
				}
				_inscatterEncoded = new Texture3D(width, height, depth, TextureFormat.ARGB32, mipChain: false);
				_inscatterEncoded.wrapMode = TextureWrapMode.Clamp;
				_inscatterEncoded.filterMode = FilterMode.Bilinear;
				_inscatterEncoded.SetPixels(texels);
				_inscatterEncoded.Apply();
			}
			else
			{
				Debug.LogError("Atmosphere::ConvertLookUpTable(): Couldn't load 3D LUT texture. Texture3D will be disabled.");
			}
		}

		private void InitializeShaders()
		{
			Shader.SetGlobalFloat("_SkyFade", 0f);
			Shader.SetGlobalFloat("_StormFade", 0f);
		}

		/// <summary>
		/// Called from Awake and again every Update; a null material is ignored.
		/// </summary>
		public void InitializeMaterial(Material material)
		{
			if (!material)
			{
				return;
			}
			material.SetTexture("_Transmittance", this._transmittance);
			material.SetTexture("_Inscatter", _inscatterEncoded);
			material.SetTexture("_Irradiance", this._irradiance);
			material.SetFloat("_MieG", 0.8f);
			material.SetFloat("Rg", 6360000f);
			material.SetFloat("Rt", 6420000f);
			material.SetFloat("Rl", 6421000f);
			material.SetFloat("RES_R", 16f);
			material.SetFloat("RES_MU", 16f);
			material.SetFloat("RES_MU_S", 16f);
			material.SetFloat("RES_NU", 1f);
		}

		private void Update()
		{
			// The dome is moved first so the lights are placed around this frame's position, and
			// ambient colour is sampled before the light step copies it into RenderSettings.
			ClampSkyPosition();
			AdvanceTimeOfDay();
			CalculateAmbientColor();
			CalculateSunAndMoonPosition();
			InitializeMaterial(_skydomeMaterial);
			Shader.SetGlobalColor("_SunColor", _sunIlluminary.color.linear);
			Shader.SetGlobalFloat("_SunIntensity", _sunIlluminary.intensity);
			Shader.SetGlobalVector("_SunPosition", _sunIlluminary.transform.position);
			// Lights face the dome centre, so negating forward gives the direction from the centre
			// toward each light.
			Shader.SetGlobalVector("_SunDirection", _sunIlluminary.transform.forward * -1f);
			Shader.SetGlobalVector("_MoonDirection", _moonIlluminary.transform.forward * -1f);
		}

		private void AdvanceTimeOfDay()
		{
			// Plus wins when both keys are held; passing 24 wraps to 0 (23.99 + 0.02 gives 0) and
			// dropping below 0 wraps to 24.
			if (Input.GetKey(KeyCode.KeypadPlus))
			{
				_timeOfDay += Time.deltaTime;
				if (_timeOfDay > 24f)
				{
					_timeOfDay = 0f;
				}
			}
			else if (Input.GetKey(KeyCode.KeypadMinus))
			{
				_timeOfDay -= Time.deltaTime;
				if (_timeOfDay < 0f)
				{
					_timeOfDay = 24f;
				}
			}
		}

		/// <summary>
		/// Keeps the dome under the camera horizontally while pinning it at height 0.
		/// </summary>
		private void ClampSkyPosition()
		{
			Vector3 position = _mainCameraTransform.position;
			position.y = 0f;
			_transform.position = position;
		}

		private void CalculateSunAndMoonPosition()
		{
			float LATITUDE = (float)Math.PI / 180f * _latitude;
			float sinLat = Mathf.Sin(LATITUDE);
			float cosLat = Mathf.Cos(LATITUDE);
			float LONGITUDE = (float)Math.PI / 180f * _longitude;
			float DECLINATION_OF_THE_SUN = 0.4093f * Mathf.Sin(0.017073873f * (_date - 81f));
			float sinDecl = Mathf.Sin(DECLINATION_OF_THE_SUN);
			float cosDecl = Mathf.Cos(DECLINATION_OF_THE_SUN);
			// The cast truncates toward zero, so a longitude of 37 gives zone 2 and -37 gives -2.
			float timezone = (int)(_longitude / 15f);
			float meanZoneTimeInRadians = (float)Math.PI / 12f * timezone;
			float meanSolarTimeInHours = _timeOfDay + 0.17f * Mathf.Sin(0.03369f * (_date - 80f)) - 0.129f * Mathf.Sin(0.017699113f * (_date - 8f)) + 3.8197186f * (meanZoneTimeInRadians - LONGITUDE);
			float meanSolarTimeInRadians = (float)Math.PI / 12f * meanSolarTimeInHours;
			float sinSolarTime = Mathf.Sin(meanSolarTimeInRadians);
			float cosSolarTime = Mathf.Cos(meanSolarTimeInRadians);
			// The altitude above the horizon comes from latitude, declination and solar time;
			// theta below turns it into an angle from straight up.
			float ALTITUDE_ANGLE = Mathf.Asin(sinLat * sinDecl - cosLat * cosDecl * cosSolarTime);
			float x = -cosDecl * sinSolarTime;
			float y = cosLat * sinDecl - sinLat * cosDecl * cosSolarTime;
			float AZIMUTH = Mathf.Atan2(x, y);
			float theta = (float)Math.PI / 2f - ALTITUDE_ANGLE;
			float phi = AZIMUTH;
			_sunIlluminary.transform.position = _transform.position + _transform.rotation * SphericalToCartesian(_sunOrbitRadius, theta, phi);
			_sunIlluminary.transform.LookAt(_transform.position);
			// Adding pi to theta negates the spherical vector, putting the moon diametrically
			// opposite the sun.
			_moonIlluminary.transform.position = _transform.position + _transform.rotation * SphericalToCartesian(_sunOrbitRadius, theta + (float)Math.PI, phi);
			_moonIlluminary.transform.LookAt(_transform.position);
			CalculateSunAndMoonColor(theta);
		}

		private void CalculateSunAndMoonColor(float theta)
		{
			_altitude = (float)Math.PI / 2f - theta;
			float absAltitude = Mathf.Abs(_altitude);
			float sunFadeBand = (float)Math.PI / 180f;
			float moonFadeBand = (float)Math.PI / 15f;
			// The sun fades in over its first degree above the horizon and the moon over its first
			// 12 degrees below: at 0.5 degrees up the sun is at half of _sunLightIntensity, at 6
			// degrees down the moon is at half.
			if (_altitude > 0f)
			{
				_moonIlluminary.enabled = false;
				_sunIlluminary.enabled = true;
				float sunIntensity = Mathf.Lerp(0f, _sunLightIntensity, Mathf.Abs(absAltitude) / sunFadeBand);
				_sunIlluminary.intensity = ((Mathf.Abs(absAltitude) < sunFadeBand) ? sunIntensity : _sunLightIntensity);
			}
			else
			{
				_moonIlluminary.enabled = true;
				_sunIlluminary.enabled = false;
				float moonIntensity = Mathf.Lerp(0f, _moonLightIntensity, Mathf.Abs(absAltitude) / moonFadeBand);
				_moonIlluminary.intensity = ((Mathf.Abs(absAltitude) < moonFadeBand) ? moonIntensity : _moonLightIntensity);
			}
			// Gradients are sampled by day fraction, so 18:00 reads position 0.75.
			float time = 1f / 24f * _timeOfDay;
			Color sunColor = _sunLightColorGradient.Evaluate(time);
			Color moonColor = _moonLightColorGradient.Evaluate(time);
			_sunIlluminary.color = sunColor;
			_moonIlluminary.color = moonColor;
			Color groundColor = _ambientGroundColorGradient.Evaluate(time);
			RenderSettings.ambientLight = _ambientLightColor;
			// The equator colour sits 60% of the way from the ground colour toward the sampled
			// ambient colour.
			RenderSettings.ambientEquatorColor = Color.Lerp(groundColor, _ambientLightColor, 0.6f);
			RenderSettings.ambientGroundColor = groundColor;
			if (_environmentReflectionProbe.gameObject.activeSelf)
			{
				_environmentReflectionProbe.backgroundColor = groundColor;
			}
		}

		private void CalculateAmbientColor()
		{
			// Blends the whole-hour texel with the next one along row 0: 13.25 reads texels 13 and
			// 14 with weight 0.25.
			int x = (int)_timeOfDay;
			int x2 = x + 1;
			float t = _timeOfDay - (int)_timeOfDay;
			Color pixel = _ambientLUT.GetPixel(x, 0);
			Color pixel2 = _ambientLUT.GetPixel(x2, 0);
			_ambientLightColor = Color.Lerp(pixel, pixel2, t);
		}

		/// <summary>
		/// Y is up and theta is measured from it, so theta 0 gives (0, radius, 0) and theta pi/2
		/// lies on the horizon at azimuth phi.
		/// </summary>
		private Vector3 SphericalToCartesian(float radius, float theta, float phi)
		{
			float sinTheta = Mathf.Sin(theta);
			float cosTheta = Mathf.Cos(theta);
			float sinPhi = Mathf.Sin(phi);
			float cosPhi = Mathf.Cos(phi);
			Vector3 position = Vector3.zero;
			position.x = radius * sinTheta * cosPhi;
			position.y = radius * cosTheta;
			position.z = radius * sinTheta * sinPhi;
			return position;
		}
	}
}

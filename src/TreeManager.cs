/*
 * Holds wind and vegetation shading settings in serialized fields and pushes them to global shader
 * properties. Awake sends every value once. Update then recomputes only the wind values each
 * frame, scaling wind x and z by slow sine products so gusts rise and fall. Values that Update
 * does not resend, such as rain amount, specular power, shininess, translucency or shadow
 * strength, keep what Awake sent even if their properties are changed later.
 */
using UnityEngine;

public class TreeManager : Prinelix.Singleton<TreeManager>
{
	[SerializeField][HideInInspector]
	private Vector4 _wind = new Vector4(0.85f, 0.075f, 0.4f, 0.5f);
	
	public Vector4 Wind
	{
		get => _wind;
		set => _wind = value;
	}

	[SerializeField][HideInInspector]
	private float _windFrequency = 0.75f;

	public float WindFrequency
	{
		get => _windFrequency;
		set => _windFrequency = value;
	}

	[SerializeField][HideInInspector]
	private float _waveSizeFoliage = 10f;

	public float WaveSizeFoliage
	{
		get => _waveSizeFoliage;
		set => _waveSizeFoliage = value;
	}
	
	[SerializeField][HideInInspector]
	private float _waveSizeGrassDetail = 10f;

	public float WaveSizeGrassDetail
	{
		get => _waveSizeGrassDetail;
		set => _waveSizeGrassDetail = value;
	}

	[SerializeField][HideInInspector]
	private float _windMultiplierGrassDetail = 1f;

	public float WindMultiplierGrassDetail
	{
		get => _windMultiplierGrassDetail;
		set => _windMultiplierGrassDetail = value;
	}

	[SerializeField][HideInInspector]
	private float _rainAmount = 0f;

	public float RainAmount
	{
		get => _rainAmount;
		set => _rainAmount = value;
	}

	[SerializeField][HideInInspector]
	private float _specPower = 1f;

	public float SpecPower
	{
		get => _specPower;
		set => _specPower = value;
	}

	[SerializeField][HideInInspector]
	private Color _vertexLitTranslucencyColor = new Color(0.73f, 0.85f, 0.4f, 1f);

	public Color VertexLitTranslucencyColor
	{
		get => _vertexLitTranslucencyColor;
		set => _vertexLitTranslucencyColor = value;
	}

	[SerializeField][HideInInspector]
	private float _vertexLitTranslucencyViewDependency = 0.7f;

	public float VertexLitTranslucencyViewDependency
	{
		get => _vertexLitTranslucencyViewDependency;
		set => _vertexLitTranslucencyViewDependency = value;
	}

	[SerializeField][HideInInspector]
	private float _vertexLitShadowStrength = 0.8f;

	public float VertexLitShadowStrength
	{
		get => _vertexLitShadowStrength;
		set => _vertexLitShadowStrength = value;
	}

	[SerializeField][HideInInspector]
	private float _vertexLitShininess = 0.2f;

	public float VertexLitShininess
	{
		get => _vertexLitShininess;
		set => _vertexLitShininess = value;
	}

	[SerializeField][HideInInspector]
	private float _detailDistanceForGrassShader = 80f;

	public float VetailDistanceForGrassShader
	{
		get => _detailDistanceForGrassShader;
		set => _detailDistanceForGrassShader = value;
	}

	public Prinelix.InteractiveObject_PALM_LOG[] TreeSegments;
	public Prinelix.InteractiveObject_PALM_LOG TreeTopSegement;

	private void Awake()
	{
		Shader.SetGlobalVector("_Wind", _wind);
		Shader.SetGlobalFloat("_AfsWaveSize", _waveSizeFoliage);
		// Average of wind x and z: the defaults give (0.85 + 0.4) / 2 = 0.625.
		float waveSpeedRelativeToWindSpeed = (_wind.x + _wind.z) * 0.5f;
		// x is a phase growing with time times frequency times 0.05. y is 0.5 over the grass wave
		// size, so 10 gives 0.05. z is wave speed times the grass multiplier. w is the squared
		// distance plus 10, so 80 gives 8100.
		Shader.SetGlobalVector("_AfsWaveAndDistance", new Vector4(
			Time.time * (_windFrequency * 0.05f), 
			0.5f / _waveSizeGrassDetail, 
			waveSpeedRelativeToWindSpeed * _windMultiplierGrassDetail, 
			(_detailDistanceForGrassShader + 10) * (_detailDistanceForGrassShader + 10)));
		Shader.SetGlobalFloat("_AfsRainamount", _rainAmount);
		Shader.SetGlobalFloat("_AfsSpecPower", _specPower);
		// Clamped to the range 0.03 to 1.
		Shader.SetGlobalFloat("_AfsShininess", Mathf.Clamp(_vertexLitShininess, 0.03f, 1f));
		Shader.SetGlobalColor("_AfsTranslucencyColor", _vertexLitTranslucencyColor);
		Shader.SetGlobalFloat("_AfsTranslucencyViewDependency", _vertexLitTranslucencyViewDependency);
		Shader.SetGlobalFloat("_AfsShadowStrength", _vertexLitShadowStrength);
	}

	private void Update()
	{
		Vector4 dynamicWindforce = _wind;
		// The product of the sines lies in [-1, 1], so the factor spans 0.125 to 1.125; the
		// default x of 0.85 swings between about 0.106 and 0.956.
		dynamicWindforce.x = dynamicWindforce.x * ((1.25f + Mathf.Sin(Time.time * _windFrequency) * Mathf.Sin(Time.time * 0.375f)) * 0.5f);
		// A second frequency of 0.193 instead of 0.375 keeps z out of step with x.
		dynamicWindforce.z = dynamicWindforce.z * ((1.25f + Mathf.Sin(Time.time * _windFrequency) * Mathf.Sin(Time.time * 0.193f)) * 0.5f);
		dynamicWindforce.w = _wind.w;
		float waveSpeedRelativeToWindSpeed = (dynamicWindforce.x + dynamicWindforce.z) * 0.5f;
		Shader.SetGlobalVector("_Wind", dynamicWindforce);
		// Half the reciprocal: a foliage wave size of 10 sends 0.05.
		Shader.SetGlobalFloat("_AfsWaveSize", 0.5f / _waveSizeFoliage);
		Shader.SetGlobalVector("_AfsWaveAndDistance", new Vector4(
			Time.time * (_windFrequency * 0.05f), 0.5f / _waveSizeGrassDetail, 
			waveSpeedRelativeToWindSpeed * _windMultiplierGrassDetail, 
			(_detailDistanceForGrassShader + 10f) * (_detailDistanceForGrassShader + 10f)));
	}
}

/*
 * Renders the intro sky without a running atmosphere. At Start it asks the atmosphere prefab for a
 * look-up render texture and material, converts its inscatter table to a 3D texture, and publishes
 * the sun as global shader values. It then computes the look-up once at the fixed _normalizedTime
 * and sets water visibility and colour for that time. Update rebinds the texture as _SkyMap every
 * frame, and OnDestroy destroys the three created objects.
 */
using Prinelix;
using Prinelix.Utilities;
using UnityEngine;

public class IntroAtmo : MonoBehaviour
{
  [SerializeField]
  private Atmosphere _atmospherePrefab;
  [SerializeField]
  private float _normalizedTime;
  [SerializeField]
  private Light _sun;

  [SerializeField]
  private RenderTexture _rt;
  private Material _mat;

  private Texture3D _inscatter;

  private void Start()
  {
    _rt = _atmospherePrefab.CreateBRDFTexture();
    _mat = _atmospherePrefab.CreateBRDFMaterial();
    _inscatter = Atmosphere.ConvertLookUpTable(_atmospherePrefab.Inscatter);
    Shader.SetGlobalColor("_SunColor",_sun.color.linear);
    Shader.SetGlobalFloat("_SunIntensity",_sun.intensity);
    Shader.SetGlobalVector("_SunPosition",_sun.transform.position);
    // Negating the light's forward vector gives the direction pointing toward the light.
    Shader.SetGlobalVector("_SunDirection",_sun.transform.forward * -1);

    _atmospherePrefab.SetMaterialUniforms(_mat);
    _mat.SetTexture("_Inscatter", _inscatter);
    _atmospherePrefab.ComputeAtmosphereLookupTexture(_mat, _normalizedTime);
   
    var settings = FindObjectOfType<CetoSettings>();
    settings.UpdateWaterVisibility(_normalizedTime);
    settings.UpdateWaterColor(_sun, _normalizedTime);
  }
  void Update()
  {
    Shader.SetGlobalTexture("_SkyMap", _rt);
  }

  private void OnDestroy()
  {
    BravaNia.Destroy(_mat);
    BravaNia.Destroy(_rt);
    BravaNia.Destroy(_inscatter);
  }
}

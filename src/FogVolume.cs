/*
 * Draws a box-shaped fog volume. At Awake it creates its own hidden material from the shader, sets
 * the fade through a property block, and builds a box mesh centred on the object, with the size
 * stored in the mesh and the transform scale reset to one. Before each render it passes the sun
 * colour, volume size, box bounds and visibility to the material. The box size is kept in
 * currentFogVolume, which both the mesh build and the render bounds read.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FogVolume : MonoBehaviour
{
  [SerializeField]
  private Shader _shader;
  [HideInInspector]
  public Material FogMaterial;

  [Header("Lighting")]
  [SerializeField]
  private Light Sun;

  private MeshRenderer _renderer;
  private MeshFilter filter;
  private Mesh mesh;
  public Vector3 fogVolumeScale = new Vector3(20f, 20f, 20f);
  public float Visibility = 5f;
  private Vector3 currentFogVolume = Vector3.one;

  // Avoid per instance material creation so we don't modify the associated asset in edit mode
  private MaterialPropertyBlock _propertyBlock;
  public float GetVisibility()
  {
    return Visibility;
  }
  private void CreateMaterial()
  {
    FogMaterial = new Material(_shader);
    FogMaterial.name = "Fog Material";
    // HideAndDontSave keeps the runtime material out of the hierarchy and out of saved scenes.
    FogMaterial.hideFlags = HideFlags.HideAndDontSave;
  }

  public void SetFade(float value)
  {
    // Get the current value of the material properties in the renderer
    _renderer.GetPropertyBlock(_propertyBlock);
    // Assign our new value
    _propertyBlock.SetFloat("_Fade", Mathf.Clamp01(value));
    // Apply the edited values to the renderer
    _renderer.SetPropertyBlock(_propertyBlock);
  }

  private void Awake()
  {
    CreateMaterial();
    _propertyBlock = new MaterialPropertyBlock();
    _renderer = GetComponent<MeshRenderer>();
    _renderer.sharedMaterial = FogMaterial;
    SetFade(1);
    
    filter = gameObject.GetComponent<MeshFilter>();
    // Without a MeshFilter, the object's scale becomes the box size, and the scale is reset so it
    // is not applied twice.
    if (filter == null)
    {
      CreateBoxMesh(transform.localScale);
      transform.localScale = Vector3.one;
    }

    UpdateBoxMesh();
  }

  private void Update()
  {
  }

  private void OnWillRenderObject()
  {
    if (Sun)
    {
      FogMaterial.SetColor("_LightColor", Sun.color * Sun.intensity);
    }
    FogMaterial.SetVector("VolumeSize", new Vector4(fogVolumeScale.x, fogVolumeScale.y, fogVolumeScale.z, 0));
    Vector3 scale = currentFogVolume;
    // The bounds extend half the box size to each side of the origin, so a 20-unit box spans -10
    // to 10.
    FogMaterial.SetVector("_BoxMin", scale * -0.5f);
    FogMaterial.SetVector("_BoxMax", scale * 0.5f);

    FogMaterial.SetFloat("_Visibility", Visibility);
  }

  private void UpdateBoxMesh()
  {
    // The mesh is rebuilt only when the stored size differs from fogVolumeScale or no filter
    // exists; the scale is then forced to one because the size lives in the vertices.
    if (currentFogVolume != fogVolumeScale || filter == null)
    {
      CreateBoxMesh(fogVolumeScale);
    }
    transform.localScale = Vector3.one;
  }
  private void CreateBoxMesh(Vector3 scale)
  {
    currentFogVolume = scale;
    if (filter == null)
    {
      filter = gameObject.AddComponent<MeshFilter>();
    }
    // The mesh is created once and cleared on later builds, so a rebuild reuses the same mesh on
    // the filter.
    if (mesh == null)
    {
      mesh = new Mesh();
      mesh.name = gameObject.name;
      filter.sharedMesh = mesh;
    }
    mesh.Clear();

    float height = scale.y;
    float length = scale.z;
    float width = scale.x;

    Vector3 p0 = new Vector3(-width * .5f, -height * .5f, length * .5f);
    Vector3 p1 = new Vector3(width * .5f, -height * .5f, length * .5f);
    Vector3 p2 = new Vector3(width * .5f, -height * .5f, -length * .5f);
    Vector3 p3 = new Vector3(-width * .5f, -height * .5f, -length * .5f);

    Vector3 p4 = new Vector3(-width * .5f, height * .5f, length * .5f);
    Vector3 p5 = new Vector3(width * .5f, height * .5f, length * .5f);
    Vector3 p6 = new Vector3(width * .5f, height * .5f, -length * .5f);
    Vector3 p7 = new Vector3(-width * .5f, height * .5f, -length * .5f);

    // Each face has its own four vertices, 24 in all, so no vertex is shared between faces.
    Vector3[] vertices = new Vector3[]
    {
            // Bottom
                p0, p1, p2, p3,
            // Left
                p7, p4, p0, p3,
            // Front
                p4, p5, p1, p0,
            // Back
                p6, p7, p3, p2,
            // Right
                p5, p6, p2, p1,
            // Top
                p7, p6, p5, p4
    };

    // Two triangles per face, with indices offset by four for each face: 36 indices for 12
    // triangles.
    int[] triangles = new int[]
    {
            // Bottom
                3, 1, 0,
                3, 2, 1,			
            // Left
                7, 5, 4,
                7, 6, 5,
            // Front
                11, 9, 8,
                11, 10, 9,
            // Back
                15, 13, 12,
                15, 14, 13,
            // Right
                19, 17, 16,
                19, 18, 17,	
            // Top
                23, 21, 20,
                23, 22, 21,

    };

    mesh.vertices = vertices;
    mesh.triangles = triangles;
    mesh.RecalculateBounds();
  }
}

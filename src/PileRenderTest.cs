/*
 * Draws a pile of meshes each frame. On the first Update it fetches the mesh, materials and
 * per-instance matrices for CraftingType from _pileData. After that, every frame it places each
 * instance by this object's transform and draws each submesh separately.
 */
using Prinelix.Crafting;
using Prinelix.Rendering;
using UnityEngine;

public class PileRenderTest : MonoBehaviour
{
    public InstancingData _pileData;
    private IInstancedMeshData _data;
    public CraftingType CraftingType;
    public Material Material;
    private ComputeBuffer _buff;
    private MaterialPropertyBlock _block;
    public int Count;
    void Update()
    {
        if (_block == null)
            _block = new MaterialPropertyBlock();

        if (_data == null)
        {
            // This runs only while _data is null, so changing CraftingType after the first frame
            // does not reload the data.
            _data = _pileData.GetInstancingData(CraftingType);
            _buff = new ComputeBuffer(_data.GetMatrices().Length, sizeof(float) * 16);

            _buff.SetData(_data.GetMatrices());


            foreach (var mat in _data.GetMaterials())
            {
            }

            var matrices = _data.GetMatrices();

            _matrices = new Matrix4x4[matrices.Length];

            for (var index = 0; index < matrices.Length; index++)
            {
                _matrices[index] = transform.localToWorldMatrix * matrices[index];
                
            }
        }

        var mesh = _data.GetMesh();
        var materials = _data.GetMaterials();
        var raw = _data.GetMatrices();

        for(var index = 0; index < raw.Length; index++)
        {
            // Recomputed every frame so the pile follows the transform. The stored matrices are
            // relative to this object, so an instance with an identity matrix lands exactly on the
            // object.
            _matrices[index] = transform.localToWorldMatrix * raw[index];

            for (int i = 0; i < mesh.subMeshCount; i++)
            {
                // Submesh i is drawn with materials[i], so the material list needs at least
                // subMeshCount entries.
                Graphics.DrawMesh(mesh, _matrices[index], materials[i], Layers.INTERACTIVE_OBJECTS, null, i, _block);
            }
        }
    }

    /// <summary>
    /// Sized on first load to the instance count and overwritten every frame.
    /// </summary>
    private Matrix4x4[] _matrices = null;
}

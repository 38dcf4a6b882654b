/*
 * Supplies a mesh, its materials and an array of per-instance matrices.
 */
using UnityEngine;

namespace Prinelix.Rendering
{
	public interface IInstancedMeshData
	{
		Material[] GetMaterials();

		Matrix4x4[] GetMatrices();

		Mesh GetMesh();
	}
}

/*
 * Builds a 9-by-9 vertex grid mesh centered on this object, sets each vertex to the terrain height
 * plus _offset, and assigns the mesh to the MeshFilter. Start picks the terrain source and falls
 * back to a null provider when StrandedWorld.Instance is not an ITerrainProvider. It then waits
 * for LevelLoader to finish so that heights are sampled from the loaded terrain.
 */
using UnityEngine;
using System.Collections;

namespace Prinelix
{
	public class Decal : MonoBehaviour
	{
		[SerializeField]
		private float _size = 1;
		[SerializeField]
		private float _offset = 0.03f;

		private ITerrainProvider _terrain;

		/// <summary>
		/// As a coroutine, Start checks IsLoading once per frame and builds the mesh once it
		/// returns false.
		/// </summary>
		private IEnumerator Start()
		{
			_terrain = StrandedWorld.Instance as ITerrainProvider ?? NullObject<NullTerrainProvider>.Instance;

			while (LevelLoader.IsLoading())
				yield return null;

			GenerateDecalMesh();
		}

		private void GenerateDecalMesh()
		{
			Mesh mesh = new Mesh();

			float terrainSize = _size;
			int quadSize = 8;

			int width = quadSize + 1;
			int height = quadSize + 1;

			int pointsTotal = width * height;

			var pointCloud = new Vector3[pointsTotal];
			var uvs = new Vector2[pointsTotal];

			// With _size 1, each grid step is 1/8 = 0.125 units and each uv step is 0.125, so
			// vertices span -0.5 to 0.5 in local x and z and uvs span 0 to 1.
			Vector2 uvScale = new Vector2(1f / (height - 1f), 1f / (width - 1f));
			Vector3 scale = new Vector3(terrainSize / (height - 1f), 1f, terrainSize / (width - 1f));
			for (int y = 0; y < width; y++)
			{
				for (int x = 0; x < height; x++)
				{
					Vector3 point = new Vector3(x, 0f, y);
					// Subtracting half the size centers the grid on the object's pivot.
					Vector3 position = Vector3.Scale(scale, point) - new Vector3(terrainSize / 2f, 0f, terrainSize / 2f);
					Vector3 worldPoint = transform.TransformPoint(position);
					var terrainY = _terrain.GetHeight(worldPoint);

					// The height is sampled in world space and the point is converted back to
					// local space, so the mesh stays correct under the object's rotation and
					// scale; the vertex index is x * 9 + y.
					pointCloud[(x * height) + y] = transform.InverseTransformPoint(new Vector3(worldPoint.x, terrainY + _offset, worldPoint.z));
					uvs[(x * height) + y] = Vector2.Scale(new Vector2(x, y), uvScale);
				}
			}

			mesh.vertices = pointCloud;
			mesh.uv = uvs;

			int tVertices = quadSize + 1;
			// 8 by 8 quads with two triangles each give 384 indices.
			var triangles = new int[quadSize * quadSize * 6];

			for (int t = 0, i = 0; t < quadSize; t++)
			{
				for (int v = 0; v < quadSize; v++)
				{
					triangles[i++] = (t * tVertices) + v;
					triangles[i++] = (t * tVertices) + v + 1;
					triangles[i++] = (t + 1) * tVertices + v + 1;
					triangles[i++] = (t * tVertices) + v;
					triangles[i++] = ((t + 1) * tVertices) + v + 1;
					triangles[i++] = (t + 1) * tVertices + v;
				}
			}

			mesh.triangles = triangles;
			mesh.RecalculateNormals();
			mesh.RecalculateTangents();

			//set mesh
			var filter = GetComponent<MeshFilter>();
			// Requires a MeshFilter on the same object.
			filter.mesh = mesh;
		}
	}
}

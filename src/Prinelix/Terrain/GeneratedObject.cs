/*
 * Holds a prefab with its placement position, rotation and impostor parent prefab.
 */
using UnityEngine;

namespace Prinelix.Terrain
{
	public class GeneratedObject {
		public GameObject Prefab;
		public Vector3 Position;
		public Quaternion Rotation;
		public Prinelix.Rendering.IImpostorParent ImpostorParentPrefab;
	}
}

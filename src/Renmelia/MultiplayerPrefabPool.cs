using UnityEngine;
using Photon.Bolt;
using Prinelix;

namespace Renmelia
{
	/// <summary>
	/// Prefab pool used for instantiating prefab containing multiplayer controllers.
	/// In case of a client we do not want it to destroy containing GameObjects but
	/// instead reference it to our custom pool object.
	/// </summary>
	public class MultiplayerPrefabPool : IPrefabPool
	{
		/// <summary>
		/// Parent for entities a client receives from the network, so they are grouped under one
		/// transform instead of the scene root.
		/// </summary>
		private Transform _receivedEntities;
		public bool IsLocal { get; set; }

		public MultiplayerPrefabPool(Transform receivedEntities)
		{
			_receivedEntities = receivedEntities;
		}

		public GameObject Instantiate(PrefabId prefabId, Vector3 position, Quaternion rotation)
		{
			GameObject result = LoadPrefab(prefabId);
			Transform parent = null;

			// Hosts and non-game states always instantiate at the scene root.
			if (Game.State.IsGame() && Game.Mode.IsClient())
			{
				//	Note we still want it to instantiate locally
				if (!IsLocal && prefabId != BoltPrefabs.Peer && prefabId != BoltPrefabs.Player)
				{
					parent = _receivedEntities;
				}
			}
			
			// A null parent instantiates at the scene root.
			return MonoBehaviour.Instantiate(result, position, rotation, parent);
		}

		public void Destroy(GameObject gameObject)
		{
			MonoBehaviour.Destroy(gameObject);
		}

		public GameObject LoadPrefab(PrefabId prefabId)
		{
			return PrefabDatabase.Find(prefabId);
		}
	}
}

// The game's contract for a saveable object made from a prefab id, with its network entity and physics parts.
using Photon.Bolt;
using UnityEngine;

public interface ISaveablePrefab : ISaveableReference
{
	/// <summary>
	/// 0 means no prefab; such objects are not saved.
	/// </summary>
	uint PrefabId { get; set; }

	bool IsValidPrefab { get; }

	bool IsMultiplayerEntity { get; }

	bool IsOwner { get; }

	BoltEntity Entity { get; }

	/// <summary>
	/// An object's index in these arrays is its network id.
	/// </summary>
	Collider[] AllColliders { get; set; }

	Rigidbody[] AllRigidbodies { get; set; }

	int GetColliderId(Collider collider);

	int GetRigidbodyId(Rigidbody rigidbody);
}

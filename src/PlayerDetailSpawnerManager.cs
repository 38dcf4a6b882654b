/*
 * Gives every registered player a personal copy of three cell object spawners once the world has
 * been generated. Start subscribes to the world's WorldGenerated event and OnDestroy unsubscribes.
 * Each event clones the three templates for each player, parents the clones under this manager and
 * binds them to that player's transform.
 */
using UnityEngine;

public class PlayerDetailSpawnerManager : MonoBehaviour
{
	public Prinelix.CellObjectSpawner Detail_Spawner;

	public Prinelix.CellObjectSpawner Fish_Spawner;

	public Prinelix.CellObjectSpawner FishMid_Spawner;

	private void Start()
	{
		// If the world singleton is missing at Start, no subscription happens and no spawners are
		// ever created.
		if (Prinelix.Singleton<StrandedWorld>.Instance != null)
		{
			Prinelix.Singleton<StrandedWorld>.Instance.WorldGenerated += StrandedWorld_WorldGenerated;
		}
	}

	private void OnDestroy()
	{
		if (Prinelix.Singleton<StrandedWorld>.Instance != null)
		{
			Prinelix.Singleton<StrandedWorld>.Instance.WorldGenerated -= StrandedWorld_WorldGenerated;
		}
	}

	public void StrandedWorld_WorldGenerated()
	{
		// With two players, one event creates six spawners; a later event adds more without
		// removing earlier ones.
		foreach (Prinelix.IPlayer allPlayer in Prinelix.PlayerRegistry.AllPlayers)
		{
			CreateSpawner(Detail_Spawner, allPlayer);
			CreateSpawner(Fish_Spawner, allPlayer);
			CreateSpawner(FishMid_Spawner, allPlayer);
		}
	}

	private void CreateSpawner(Prinelix.CellObjectSpawner spawner, Prinelix.IPlayer player)
	{
		Prinelix.CellObjectSpawner spawner2 = Object.Instantiate(spawner);
		// Passing false keeps the clone's local values, which are then reset so it sits exactly at
		// the manager's origin.
		spawner2.transform.SetParent(base.transform, false);
		spawner2.transform.localPosition = Vector3.zero;
		spawner2.transform.localRotation = Quaternion.identity;
		// Binds the clone to the player's transform.
		spawner2.Initialize(player.transform);
	}
}

/*
 * Trigger that makes itself the entering player's active ladder and, on exit, releases the player
 * only if it is still the active one.
 */
using UnityEngine;

public class Ladders : MonoBehaviour
{
	public bool isTree;

	public Transform LandPos;

	[HideInInspector]
	public BoxCollider LadderCollider;

	private void Awake()
	{
		LadderCollider = GetComponent<BoxCollider>();
	}

	private void OnTriggerEnter(Collider collided)
	{
		if (!collided.CompareTag("Player"))
		{
			return;
		}
		Prinelix.IPlayer interfaceController = Prinelix.Utilities.BravaNia.GetInterface<Prinelix.IPlayer>(collided);
		SetLadder(interfaceController);
	}

	private void OnTriggerExit(Collider collided)
	{
		if (!collided.CompareTag("Player"))
		{
			return;
		}
		Prinelix.IPlayer interfaceController = Prinelix.Utilities.BravaNia.GetInterface<Prinelix.IPlayer>(collided);
		ResetLadder(interfaceController);
	}

	private void SetLadder(Prinelix.IPlayer player)
	{
		if (!Prinelix.Utilities.BravaNia.IsNullOrDestroyed(player))
		{
			player.Movement.activeLadder = this;
		}
	}

	private void ResetLadder(Prinelix.IPlayer player)
	{
		if (Prinelix.Utilities.BravaNia.IsNullOrDestroyed(player))
		{
			return;
		}
		// A different ladder entered meanwhile stays active, since only a matching ladder is
		// released.
		if (player.Movement.activeLadder == this)
		{
			if (player.Movement.ClimbingLadder)
			{
				// A climbing player is pushed back and slightly up before ExitLadder is called.
				player.Movement.CharacterController.Move(-player.Movement.transform.forward * 1f + player.Movement.transform.up * 0.2f * Time.deltaTime);
			}
			player.Movement.ExitLadder();
		}
	}
}

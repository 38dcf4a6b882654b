/*
 * Trigger that sets itself as the entering player's active ledge and clears it on exit.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class Player_Ledge : MonoBehaviour
{
	public Transform LandPos;

	public bool IsRaft;

	private void OnTriggerEnter(Collider collided)
	{
		if (collided.CompareTag("Player"))
		{
			Prinelix.Player component = collided.GetComponent<Prinelix.Player>();
			if (component != null)
			{
				component.Movement.activeLedge = this;
			}
		}
	}

	private void OnTriggerExit(Collider collided)
	{
		if (collided.CompareTag("Player"))
		{
			Prinelix.Player component = collided.GetComponent<Prinelix.Player>();
			// Cleared only if still this ledge, so an overlapping ledge entered later is kept.
			if (component != null && component.Movement.activeLedge == this)
			{
				component.Movement.activeLedge = null;
			}
		}
	}
}

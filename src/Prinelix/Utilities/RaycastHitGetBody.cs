/*
 * Two options, Collider or Rigidbody; Collider is zero and so the default.
 */
using UnityEngine;

namespace Prinelix.Utilities
{
	public enum RaycastHitGetBody
	{
		Collider,
		Rigidbody
	}
}

using Prinelix.Serialization;
using UnityEngine;

namespace Prinelix.Crafting
{
	/// <summary>
	/// A thrown or fired object with its own health and movement. Reset returns it to a reusable
	/// state.
	/// </summary>
	public interface IProjectile
	{
		ProjectileMovement ProjectileMovement { get; }
		BaseObjectProxy Proxy { get; }

		float HealthPoints { get; set; }

		/// <summary>
		/// Pierces local object based on conditions.
		/// </summary>
		void Pierce(ProjectileHit args);

		/// <summary>
		/// Handles any logic when the local fauna is pierced.
		/// </summary>
		void LocalFaunaPierce();

		void Reset();
	}
}

/*
 * Adds ragdoll state to a fish's save data under a Ragdolls field and restores it on load.
 */
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix
{
	public class Interactive_FISH_RAGDOLL : Interactive_FISH, IRagdoll
	{
		[PREFAB_PROCESSOR_GetComponentsInChildren]
		[SerializeField]
		private RagdollChild[] _ragdollChildren;

		public RagdollChild[] RagdollChildren { get { return _ragdollChildren; } }

		public override JObject Save()
		{
			var result = base.Save();
			var ragdoll = this.SaveRagdoll();
			result.AddField( "Ragdolls", ragdoll );
			return result;
		}

		public override void Load( JObject data )
		{
			base.Load( data );
			var ragdollData = data.GetField( "Ragdolls" );

			if(ragdollData != null)
			{
				// Ragdoll data is applied later through PhysicalLoading, and only when the field
				// was saved.
				LevelLoader.CurrentLoader.PhysicalLoading.Add( () =>
				{
					this.LoadRagdoll( ragdollData );
				} );
			}
		}
	}
}

/*
 * Creates a damage particle for the player whose ID is the event's OtherOwnerID. An ID of -1 is
 * skipped, as is an ID whose lookup returns a null or destroyed player.
 */
using Prinelix.Utilities;
using UnityEngine;
namespace Prinelix
{
	public class InteractiveParticleHelper : MonoBehaviour
	{
		public virtual void PlayDamageParticle(IBase sender, IBaseActionEventData data)
		{
			if (data.OtherOwnerID != -1)
			{
				IPlayer playerFromId = PlayerUtilities.GetPlayerFromId(data.OtherOwnerID);
				if (!playerFromId.IsNullOrDestroyed())
				{
					ParticleManager.CreateDamageParticle(playerFromId);
				}
			}
		}
	}
}

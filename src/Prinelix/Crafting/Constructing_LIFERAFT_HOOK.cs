/*
 * A hook that fixes its ReferenceId before the base Awake runs.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
	public class Constructing_LIFERAFT_HOOK : Constructing_HOOK
	{
		protected override void Awake() {
			ReferenceId = Renmelia.MiniGuid.PADDLE_RAFT;
			
			base.Awake();
		}   
	}
}

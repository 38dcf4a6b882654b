/*
 * Abstract component base for a mission reward with a name, quantity, icon and payout.
 */
using UnityEngine;

namespace Prinelix
{
	public abstract class MissionRewardBase : MonoBehaviour, IMissionReward
	{
		public abstract string Name { get; }

		public abstract int Quantity { get; }

		public abstract Sprite GetIcon();
		public abstract void DoReward();
	}
}

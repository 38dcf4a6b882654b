using Prinelix.Events;

namespace Prinelix
{
	/// <summary>
	/// Raised when a quick access slot is unlocked for a player.
	/// </summary>
	public class QuickAccessSlotUnlockedEvent : IEvent
	{
		public int PlayerId { get; }
		public int Level { get; }

		/// <summary>
		/// Carries the player and slot level for listeners.
		/// </summary>
		public QuickAccessSlotUnlockedEvent(int playerId, int level)
		{
			PlayerId = playerId;
			Level = level;
		}
	}
}

/*
 * Event payload classes raised through the event manager; since dispatch goes by exact class, each
 * class is its own channel, and the empty ones carry nothing but their type.
 */
using System.Collections.Generic;

namespace Prinelix.Events
{
	public class MainMenuOpenedEvent : IEvent
	{
		public int PlayerId { get; }
		public bool Opened { get; }

		public MainMenuOpenedEvent(int playerId, bool opened)
        {
			PlayerId = playerId;
			Opened = opened;
        }
	}

	public class DialogueOpenedEvent : IEvent
    {
		public int PlayerId { get; }
		public bool Opened { get; }

		public DialogueOpenedEvent(int playerId, bool opened)
        {
			PlayerId = playerId;
			Opened = opened;
        }
    }

	public class OptionsAppliedEvent : IEvent
    {
    }

	public class CrafterMenuOpenedEvent : IEvent
	{
	}

	public class QuickCrafterMenuOpenedEvent : IEvent
	{
	}

	public class LoadingProgressChangedEvent : IEvent
	{
		public readonly string LoadingMessage;

		public LoadingProgressChangedEvent(string message)
        {
			LoadingMessage = message;
        }
	}

    public class FreezePlayerEffectsEvent : IEvent
    {
        public readonly bool Freeze;

        public FreezePlayerEffectsEvent(bool freeze)
        {
            Freeze = freeze;
        }
    }

    public class EndGameSequenceEvent : IEvent
    {
    }

	public class GameOverEvent : IEvent
	{
		/// <summary>
		/// Holds the caller's list itself, not a copy, so later changes to that list are seen by
		/// listeners.
		/// </summary>
		public readonly IList<PlayerDeathEventData> Causes;

		public GameOverEvent(IList<PlayerDeathEventData> causes)
		{
			Causes = causes;
		}
	}

	public class RewiredControllerChangedEvent : IEvent
	{
		/// <summary>
		/// Only the int is stored, so an event built from the enum and one built from 0 look the
		/// same to listeners.
		/// </summary>
		public readonly int Index;
		public enum Control_t { Available }

		/// <summary>
		/// Casts the enum to its int value, so Available becomes 0, and forwards to the int
		/// constructor.
		/// </summary>
		public RewiredControllerChangedEvent(Control_t state) : this((int)state) { }
		public RewiredControllerChangedEvent(int index)
		{
			Index = index;
		}
	}

	public class RewiredControllerDisconnected : IEvent
	{
	}

	public class RewiredControllerReconnected : IEvent
	{
	}

	public class DifficultyChangedEvent : IEvent
    {
    }
}

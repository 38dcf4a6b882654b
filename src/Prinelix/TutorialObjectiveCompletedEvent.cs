/*
 * Event that carries the ID of a completed tutorial objective.
 */
using Prinelix.Events;

namespace Prinelix
{
    public class TutorialObjectiveCompletedEvent : IEvent
    {
        public readonly int Id;

        public TutorialObjectiveCompletedEvent(int id)
        {
            Id = id;
        }
    }
}

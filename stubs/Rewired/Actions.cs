// Stand-in for Rewired: actions, action and map categories, and the data passed to input event delegates.
namespace Rewired
{
    public class InputAction
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
        public string descriptiveName { get; internal set; }
        public string positiveDescriptiveName { get; internal set; }
        public string negativeDescriptiveName { get; internal set; }
        public InputActionType type { get; internal set; }
        public int categoryId { get; internal set; }
        public bool userAssignable { get; internal set; } = true;
    }

    public class InputCategory
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
        public string descriptiveName { get; internal set; }
        public bool userAssignable { get; internal set; }
    }

    public class InputMapCategory : InputCategory
    {
    }

    /// <summary>What an input event delegate receives.</summary>
    public struct InputActionEventData
    {
        internal InputActionEventData(Player player, int actionId)
        {
            this.player = player;
            this.actionId = actionId;
        }

        /// <summary>
        /// Only the player and action id are kept. Rewired's struct also offers GetButton and
        /// GetAxis.
        /// </summary>
        public Player player { get; }
        public int actionId { get; }
    }
}

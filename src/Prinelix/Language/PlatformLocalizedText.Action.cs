// The game's controller-glyph actions that hints name by purpose rather than by Rewired id (see PlatformLocalizedText.SetActions).
namespace Prinelix.Language
{
    public partial class PlatformLocalizedText
    {
        /// <summary>
        /// Rewired action ids by what a hint asks for. TextTillCycle: the action that cycles through
        /// the stored items (switch item), shown in the hint of the first item put away.
        /// </summary>
        public enum Action
        {
            TextTillCycle = RewiredAction.Switch_Item
        }
    }
}

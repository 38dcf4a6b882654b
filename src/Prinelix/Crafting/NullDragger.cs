/*
 * An IDragger that never has an object: Draggable is null, CanDrag is stored only.
 */
namespace Prinelix.Crafting
{
    public class NullDragger : IDragger
    {
        public bool CanDrag { get; set; }
        public IDraggable Draggable { get { return null; } }
    }
}

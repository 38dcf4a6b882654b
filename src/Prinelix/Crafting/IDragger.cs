/*
 * Contract for a dragger: a settable permission to drag and the current draggable.
 */
namespace Prinelix.Crafting
{
	public interface IDragger
	{
		bool CanDrag { get; set; }

		IDraggable Draggable { get; }
	}
}

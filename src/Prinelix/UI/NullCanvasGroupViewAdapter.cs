/*
 * Null canvas-group adapter whose Interactable and Alpha only store what is written.
 */
namespace Prinelix.UI {
    public class NullCanvasGroupViewAdapter : NullViewAdapter<NullCanvasGroupViewAdapter>, ICanvasGroupViewAdapter {
        public bool Interactable { get; set; }
        public float Alpha { get; set; }
    }
}

/*
 * Provides one shared preview instance whose SetState ignores the flags.
 */
namespace Prinelix.UI
{
    public class NullPlayerPreviewView : PlayerPreviewViewBase
    {
        public static NullPlayerPreviewView Instance { get; } = new NullPlayerPreviewView();

        public override void SetState(PlayerModelPreviewFlags flags) { }
    }
}

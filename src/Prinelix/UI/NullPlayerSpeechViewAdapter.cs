/*
 * Shared speech adapter whose canvas group and subtitle label come from the null adapter
 * instances.
 */
namespace Prinelix.UI
{
	public class NullPlayerSpeechViewAdapter : PlayerSpeechViewAdapterBase
	{
		public static NullPlayerSpeechViewAdapter Instance { get; } = new NullPlayerSpeechViewAdapter();

		public override ICanvasGroupViewAdapter CanvasGroup { get { return NullViewAdapter<NullCanvasGroupViewAdapter>.Instance; } }
		public override ILabelViewAdapter SubtitlesLabel { get { return NullViewAdapter<NullLabelViewAdapter>.Instance; } }
	}
}

/*
 * Speech view contract exposing a canvas group and a subtitle label.
 */
namespace Prinelix.UI
{
	public abstract class PlayerSpeechViewAdapterBase : ViewAdapterBase
	{
		public abstract ICanvasGroupViewAdapter CanvasGroup { get; }
		public abstract ILabelViewAdapter SubtitlesLabel { get; }
	}
}

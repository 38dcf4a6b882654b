/*
 * View for a developer console, made of an output label, a scrollbar and an input field.
 */
using Prinelix.UI;

namespace Prinelix.Developer.UI
{
	public interface IDeveloperConsoleViewAdapter : IViewAdapter
	{
		ILabelViewAdapter OutputLabel { get; }
		IScrollbarViewAdapter Scrollbar { get; }
		IInputFieldViewAdapter InputField { get; }
	}
}

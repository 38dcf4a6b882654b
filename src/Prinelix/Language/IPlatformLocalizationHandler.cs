namespace Prinelix.Language
{
	/// <summary>
	/// actions are Rewired action ids, such as those in RewiredAction.
	/// </summary>
	public interface IPlatformLocalizationHandler
	{
		/// <summary>
		/// Substitutes specific controller glyphs if available. Every platform's responsibility to handel the conversion for supported input devices.
		/// </summary>
		string SubstituteControllerGlyphs(string text, int playerId, params int[] actions);
	}
}

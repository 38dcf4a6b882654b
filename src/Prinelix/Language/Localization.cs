namespace Prinelix.Language
{
	public static class Localization
	{
		/// <summary>
		/// Returns the current handler instance, or the null handler if not found.
		/// </summary>
		public static ILocalizationHandler GetLanguageHandler()
		{
			var result = SceneLocalization.Instance?.GetLocalization();
			// Callers always get a handler and never need to check for null.
			return (ILocalizationHandler)result ?? NullObject<NullLocalizationHandler>.Instance;
		}
	}
}

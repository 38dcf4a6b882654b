// The game's localization helpers, the form that starts from the terms: localizes each term with the given handler and joins them.
using System.Collections.Generic;

namespace Prinelix.Language
{
	public static partial class LocalizationHandlerExtensions
	{
		/// <summary>
		/// Same as handler.LocalizeMany(terms, seperator), written from the terms' side.
		/// </summary>
		public static string LocalizeMany( this IEnumerable<string> terms, ILocalizationHandler handler, string seperator = " " )
		{
			return LocalizeMany( handler, terms, seperator );
		}
	}
}

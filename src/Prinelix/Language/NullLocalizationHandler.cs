/*
 * Stands in when no scene localization exists: Localize logs an error and returns the term
 * unchanged, GetTerms logs and returns null, and GetLanguages returns an empty array.
 */
using System.Collections.Generic;

namespace Prinelix.Language
{
	/// <summary>
	/// NullObject for ILocalizationHandler.
	/// </summary>
	public class NullLocalizationHandler : NullObject<NullLocalizationHandler>, ILocalizationHandler
	{
		public IEnumerable<Language> GetLanguages()
		{
			return new Language[ 0 ];
		}

		public IEnumerable<string> GetTerms()
		{
			UnityEngine.Debug.LogError( "NullLocalizationHandler:: No localization." );
			return null;
		}

		public string Localize( string term, params string [] args )
		{
			UnityEngine.Debug.LogError( "NullLocalizationHandler:: No localization." );
			return term;
		}
	}
}

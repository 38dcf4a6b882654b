/*
 * Lists languages and terms, and localizes a term with optional string arguments passed as params.
 */
using System.Collections.Generic;

namespace Prinelix.Language
{
	public interface ILocalizationHandler
	{
		IEnumerable<Language> GetLanguages();

		IEnumerable<string> GetTerms();

		string Localize(string term, params string[] args);
	}
}

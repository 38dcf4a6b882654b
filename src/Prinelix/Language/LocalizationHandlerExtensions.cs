/*
 * Joins the localized forms of several terms, taken either from one string split on a delimiter or
 * from a sequence, with the separator between results. Both overloads share one static
 * StringBuilder, which is cleared at the start of each join.
 */
using System.Text;
using System.Collections.Generic;

namespace Prinelix.Language
{
	public static partial class LocalizationHandlerExtensions
	{
		private readonly static StringBuilder _builder = new StringBuilder();


		public static string LocalizeMany( this ILocalizationHandler handler, string terms, char delimeter )
		{
			if ( string.IsNullOrWhiteSpace( terms ) ) return string.Empty;

			var stringized = terms.Split( delimeter );
			return LocalizeMany( handler, stringized );
		}

		public static string LocalizeMany( this ILocalizationHandler handler, IEnumerable<string> terms, string seperator = " " )
		{
			if ( terms == null ) return string.Empty;

			using ( var etr = terms.GetEnumerator() )
			{
				// No terms, or a blank string passed to the first overload, gives string.Empty.
				if ( !etr.MoveNext() ) return string.Empty;

				_builder.Clear();
				_builder.Append( handler.Localize( etr.Current ) );

				while ( etr.MoveNext() )
				{
					_builder.Append( seperator );
					_builder.Append( handler.Localize( etr.Current ) );
				}

				return _builder.ToString();
			}
		}
	}
}

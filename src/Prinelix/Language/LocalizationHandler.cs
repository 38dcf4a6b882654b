/*
 * Loads CSV string tables into a term-to-text dictionary and serves localized strings through
 * ILocalizationHandler. SetLanguagePath always loads the English table first and overlays the
 * chosen language on it, so terms the chosen table lacks keep their English text. Built-in
 * language codes load from Resources and any other path is read from disk. Both routes go through
 * Parse, which splits the CSV lines and resolves terms that borrow another term's text. User
 * content requested in the constructor adds extra languages, one per CSV file in content tagged
 * for localization.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using System.Linq;
using Prinelix.AccountServices;
using System.Globalization;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Prinelix.Utilities;

namespace Prinelix.Language
{
	/// <summary>
	/// For built-in languages Code and Path are both the code. For user content, Path is the CSV
	/// file's full path and Code is its file name without extension.
	/// </summary>
	public class Language
	{
		public string Name;
		public string Code;
		public string Path;

		public Language( string name, string code, string path )
		{
			Name = name;
			Code = code;
			Path = path;
		}
	}

	/// <summary>
	/// Handles localization.
	/// </summary>
	public class LocalizationHandler : ILocalizationHandler, IDisposable
	{
		private static readonly string DEBUG_HEADER = "<color=cyan>LocalizationHandler::</color> ";

		/// <summary>
		/// Equality and hashing depend only on Term, so the HashSet in Parse keeps one entry per
		/// term.
		/// </summary>
		public class LocalizationEntry
		{
			public string Term;
			public string Text;
			public string ReplacementTerm;

			public override bool Equals(object obj)
			{
				if (obj == null)
					return false;

				return obj.GetHashCode().Equals(GetHashCode());
			}

			public override int GetHashCode()
			{
				return Term.GetHashCode();
			}
		}

		public const string EN_DEFAULT_CODE = "en-DEFAULT";
		public const string FR_DEFAULT_CODE = "fr-DEFAULT";
		public const string IT_DEFAULT_CODE = "it-DEFAULT";
		public const string DE_DEFAULT_CODE = "de-DEFAULT";
		public const string ES_DEFAULT_CODE = "es-DEFAULT";
		public const string RU_DEFAULT_CODE = "ru-DEFAULT";

		public const string EN_DEFAULT_NAME = "English (Official)";
		public const string FR_DEFAULT_NAME = "French (Official)";
		public const string IT_DEFAULT_NAME = "Italian (Official)";
		public const string DE_DEFAULT_NAME = "German (Official)";
		public const string ES_DEFAULT_NAME = "Spanish (Official)";
		public const string RU_DEFAULT_NAME = "Russian (Official)";

		private Dictionary<string, string> _entries;
		private bool _loadedUGC;
		private readonly bool _debug;

		private string _currentAssetPath;  // Used to know if we need to change entries

		/// <summary>
		/// Returns a list of all available languages 
		/// </summary>
		public IEnumerable<Language> GetLanguages()
		{
			return _languages;
		}

		/// <summary>
		/// Starts with the six built-in languages; AddLanguageAsset adds user-content languages at
		/// run time.
		/// </summary>
		private HashSet<Language> _languages = new HashSet<Language>
											   {
												   new Language( EN_DEFAULT_NAME, EN_DEFAULT_CODE, EN_DEFAULT_CODE ),
												   new Language( FR_DEFAULT_NAME, FR_DEFAULT_CODE, FR_DEFAULT_CODE ),
												   new Language( IT_DEFAULT_NAME, IT_DEFAULT_CODE, IT_DEFAULT_CODE ),
												   new Language( DE_DEFAULT_NAME, DE_DEFAULT_CODE, DE_DEFAULT_CODE ),
												   new Language( ES_DEFAULT_NAME, ES_DEFAULT_CODE, ES_DEFAULT_CODE ),
												   new Language( RU_DEFAULT_NAME, RU_DEFAULT_CODE, RU_DEFAULT_CODE )
											   };

		public LocalizationHandler( string path, bool debug = false )
		{
			_debug = debug;
			SetLanguagePath( path );

			// Subscribing before the request means the response is caught even if it arrives
			// during RequestUserContent.
			GUserContentProvider.Get().LoadedUserContent += UserContentProvider_LoadedUserContent;
			GUserContentProvider.Get().RequestUserContent();
		}

		public void Dispose()
		{
			GUserContentProvider.Get().LoadedUserContent -= UserContentProvider_LoadedUserContent;
		}

		/// <summary>
		/// (Re)Sets the language to the specified asset.
		/// </summary>
		public void SetLanguagePath( string assetPath )
		{
			// Default to current language if none defined.
			var currentAssetPath = assetPath;

			if ( string.IsNullOrWhiteSpace( currentAssetPath ) )
			{
				// A blank path picks the official table matching the OS language, and any other
				// system language falls back to English.
				switch ( Application.systemLanguage )
				{
					case SystemLanguage.French:
						currentAssetPath = FR_DEFAULT_CODE;
						break;

					case SystemLanguage.Italian:
						currentAssetPath = IT_DEFAULT_CODE;
						break;

					case SystemLanguage.German:
						currentAssetPath = DE_DEFAULT_CODE;
						break;

					case SystemLanguage.Spanish:
						currentAssetPath = ES_DEFAULT_CODE;
						break;

					case SystemLanguage.Russian:
						currentAssetPath = RU_DEFAULT_CODE;
						break;

					default:
						currentAssetPath = EN_DEFAULT_CODE;
						break;
				}
			}

			// Setting the same path again returns before any table is read and leaves the current
			// entries in place.
			if ( (_currentAssetPath != null) && _currentAssetPath.Equals( currentAssetPath ) )
			{
				// Do not try to reset the path if it is already set.
				return;
			}
			_currentAssetPath = currentAssetPath;

			// English is always loaded because it supplies the full term list; the chosen language
			// only overwrites values for terms English already has.
			var defaultEntries = LoadAssetEntries( EN_DEFAULT_CODE );

			if ( _currentAssetPath.Equals( EN_DEFAULT_CODE ) )
			{
				// No reason to overlap base entries with base entries.
				_entries = defaultEntries;
				return;
			}

			var externalEntry = LoadAssetEntries( _currentAssetPath );
			// An empty or unreadable table leaves the English entries untouched.
			if ( externalEntry.Count > 0 )
			{
				// If there is a language available, merge entries.
				MergeEntries( externalEntry, defaultEntries );
			}
			_entries = defaultEntries;
		}

		/// <summary>
		/// Loads specified entries from file.
		/// </summary>
		private Dictionary<string, string> LoadAssetEntries( string assetPath )
		{
			var entries = new Dictionary<string, string>();

			var lines = LoadAsset( assetPath );
			if ( (lines == null) || (lines.Length == 0) )
			{
				return entries;
			}

			foreach ( var entry in Parse( lines, _debug ) )
			{
				entries.Add( entry.Term, entry.Text );
			}

			return entries;
		}

		/// <summary>
		/// Replaces entriesTo with entriesFrom where extries match.
		/// </summary>
		private void MergeEntries( Dictionary<string, string> entriesFrom, Dictionary<string, string> entriesTo )
		{
			var result = new StringBuilder();

			// The loop walks a ToList snapshot so it can write into entriesTo without enumerating
			// the dictionary it changes. Terms found only in entriesFrom are dropped, and English
			// terms missing from it are reported together in one log message.
			entriesTo.ToList().ForEach(
				( entry ) =>
				{
					string key = entry.Key;
					string fromValue;
					if ( entriesFrom.TryGetValue( key, out fromValue ) )
					{
						entriesTo[key] = fromValue;
						return;
					}

					result.Append( "<color=red>" + key + "</color>\n" );
				} );

			if ( result.Length > 0 )
			{
				Debug.Log( DEBUG_HEADER + "<color=red>Missing terms:</color>\n\n" + result );
			}
		}

		private bool IsDefaultAssetPath( string path )
		{
			if ( path == EN_DEFAULT_CODE || path == FR_DEFAULT_CODE || path == IT_DEFAULT_CODE || path == DE_DEFAULT_CODE || path == ES_DEFAULT_CODE || path == RU_DEFAULT_CODE )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Loads asset to IEnumerable of strings.
		/// </summary>
		private string[] LoadAsset( string path )
		{
			// The six built-in codes are Resources names, and every other value is taken as a file
			// system path.
			if ( !IsDefaultAssetPath( path ) )
			{
				return LoadExternalAsset( path );
			}
			else
			{
				return LoadDefaultAsset( path );
			}
		}

		/// <summary>
		/// Reads Resources/Localization/&lt;code&gt; and splits on newline only; Parse trims the
		/// carriage returns left behind.
		/// </summary>
		private string[] LoadDefaultAsset( string path )
		{
			// Load language from resources.
			var languageFile = Resources.Load<TextAsset>("Localization/" + path);

			// Convert to collection.
			var lines = languageFile.text.Split( '\n' );

			Debug.Log( DEBUG_HEADER + "Loaded default '" + path + "' asset." );

			// Release the resources
			Resources.UnloadAsset( languageFile );

			return lines;
		}

		private string[] LoadExternalAsset( string path )
		{
			// A missing file or a read exception is logged and returns null, which
			// LoadAssetEntries treats as an empty table.
			if ( !File.Exists( path ) )
			{
				Debug.LogError( DEBUG_HEADER + "No asset found: " + path );
				return null;
			}

			try
			{
				// Open file for reading
				using ( var fileStream = new FileStream( path, FileMode.Open, FileAccess.Read ) )
				{
					using ( var streamReader = new StreamReader( fileStream ) )
					{
						// Read to collection
						List<string> lines = new List<string>();
						string line;
						while ( ( line = streamReader.ReadLine() ) != null )
						{
							lines.Add( line );
						}
								
						Debug.Log( DEBUG_HEADER + "Loaded '" + Path.GetFileNameWithoutExtension( path ) + "' asset." );

						return lines.ToArray();
					}
				}
			} catch ( Exception ex ) {
				Debug.LogException( ex );
				return null;
			}
		}

		/// <summary>
		/// Each line must split into exactly four fields: term, text, replacement term and a fourth
		/// field that is not read.
		/// </summary>
		public static IEnumerable<LocalizationEntry> Parse( string[] lines, bool debug = false )
		{
			var entries = new HashSet<LocalizationEntry>();
			// Splits on commas followed by an even number of quotes, which are the commas outside
			// quoted fields. For example, Hello,"Hi, there",,x splits into Hello, "Hi, there", an
			// empty field and x, so the text becomes Hi, there.
			var regex = new Regex( ",(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))" );

			// Index 0 is skipped as the header row. Blank lines and lines starting with # are also
			// skipped.
			for ( int i = 1; i < lines.Length; i++ )
			{
				string line = lines[i];

				// Trim the line
				line = line.Trim( new char[] { ' ', '\t', '\r', '\n' } );

				// Skip empties
				if ( line.Length == 0 ) continue;

				// Do not process garbage, comment lines
				if ( (line.Length > 0) && (line[0] == '#') ) continue;
					
				var parts = regex.Split( line );

				if ( parts.Length != 4 )
				{
					Debug.LogError( DEBUG_HEADER + string.Format( "Invalid formatting on line {0}: ", i ) + line );
					continue;
				}

				var term = parts[0];
				// Debug mode replaces every text with ***. Otherwise, literal backslash-n pairs
				// become newlines and all double quotes are removed.
				var text = debug ? "***" : parts[1].Replace("\\n","\n").Replace("\"", "");
				if ( term.Length == 0 ) continue; // Skip empty term
				
				// Convert to token
				var entry = new LocalizationEntry();
				entry.Term = term;
				entry.Text = text;
				entry.ReplacementTerm = parts[2];

				// Store 
				if ( !entries.Add( entry ) )
					Debug.LogError( DEBUG_HEADER + "Duplicate term: " + term );
				
			}

			// Substitute "parent" terms
			var sb = new StringBuilder();
			// An entry with a replacement term takes the Text of the entry whose Term matches it
			// ignoring case, as that Text stands at this point in the enumeration. An unknown
			// replacement term leaves the entry's own text.
			foreach ( var entry in entries )
			{
				if ( !string.IsNullOrEmpty( entry.ReplacementTerm ) )
				{
					var original = entries.FirstOrDefault_NonAlloc( (e, replacementTerm) => e.Term.Equals(replacementTerm, StringComparison.OrdinalIgnoreCase ), entry.ReplacementTerm);
					if ( original != null )
					{
						entry.Text = original.Text;
						sb.Append( "Substituted term <color=cyan>" + entry.Term + "</color> value for term " + original.Term + " value: \"" + original.Text + "\"\n" );
					}
				}
			}

			return entries;
		}

		private void UserContentProvider_LoadedUserContent( LoadedContentArgs args )
		{
			// Only the first LoadedUserContent event adds languages; later events are ignored.
			if ( _loadedUGC )
				return;

			Debug.Log( DEBUG_HEADER + "Loading localization UGC.." );

			foreach ( var content in args.LoadedContent )
			{
				// Each CSV file directly inside content tagged for localization becomes a
				// language.
				if ( content.Tags.Any_NonAlloc( (tag) => tag.Equals( UgcTags.LOCALIZATION ) ) )
					foreach ( var filePath in Directory.GetFiles( content.Path, "*.csv" ) )
						AddLanguageAsset( filePath );
			}

			_loadedUGC = true;
		}

		private void AddLanguageAsset( string path )
		{
			// The file name is the language code: fr-CA.csv gives code fr-CA and, through
			// GetLanguageName, that culture's display name.
			var lang = Path.GetFileNameWithoutExtension( path );

			var langName = GetLanguageName( lang );

			_languages.Add( new Language( langName, lang, path ) );
		}

		/// <summary>
		/// Returns available terms.
		/// </summary>
		public IEnumerable<string> GetTerms()
		{
			return _entries.Keys;
		}

		/// <summary>
		/// Returns a localized string.
		/// Passing variables localizes the arguments.
		/// </summary>
		public string Localize( string term, params string[] args )
		{
			// A blank term gives string.Empty and an unknown term comes back unchanged, so a
			// missing translation shows its key.
			if ( string.IsNullOrWhiteSpace( term ) ) return string.Empty;

			string value = term;

			if ( _entries.ContainsKey( term ) )
			{
				value = _entries[ term ];
				if ( HasArgs(args) )
				{
					// Arguments are localized only when the term exists. Each argument is split on
					// spaces and its words localized separately, so "KEY_A KEY_B" becomes both
					// localized words joined by a space before reaching the Format extension.
					args = LocalizeArgs(args);
					value = value.Format(args);
				}
			}

			return value;
		}

		/// <summary>
		/// Localizes an array of args.
		/// </summary>
		private string[] LocalizeArgs( params string[] args )
		{
			if ( HasArgs( args ) )
			{
				// Writes back into the passed array, so a caller's own array is altered.
				for ( int i = 0; i < args.Length; i++ )
				{
					var key = args[ i ];
					args[ i ] = this.LocalizeMany( key, ' ' );
				}
			}
			return args;
		}

		private bool HasArgs( params string[] args )
		{
			return (args != null) && (args.Length > 0);
		}

		/// <summary>
		/// Gets the display name of a language based on language code.
		/// </summary>
		private string GetLanguageName( string code )
		{
			try
			{
				// An unknown culture code falls back to showing the code itself.
				return CultureInfo.GetCultureInfo( code ).DisplayName;
			}
			catch ( CultureNotFoundException )
			{
				return code;
			}
		}
	}
}

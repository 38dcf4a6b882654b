/*
 * Maps a controller, identified by GUID, plus a controller element id to the rich-text sprite text
 * for that element's glyph, using glyph sets stored on this asset. GetGlyph_RichText finds a set
 * through GetGlyphSet and falls back to the set under XB1_GUID when the requested one is absent.
 * It then scans that set's element maps. A separate helper turns a controller name into a short
 * platform prefix.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

namespace Prinelix.Language
{
	/// <summary>
	/// Contains the set of controller glyphs for each controller.
	/// </summary>
	public class ControllerGlyphs : SerializedScriptableObject
	{
		private static readonly string DEBUG_HEADER = "<color=cyan>ControllerGlyphs::</color> ";

		private static readonly Guid UNKNOWN_GUID = Guid.Empty;

		private static readonly Guid XB1_GUID = new Guid( "19002688-7406-4F4A-8340-8D25335406C8" );

		[HeaderAttribute( "Rewired Controller Elements->Glyph Names" ), HeaderAttribute( ".csv" )]
		public string _elementIdsCsv;

		[HeaderAttribute( "Glyph Assets Folder" )]
		public string _glyphAssetsFolder;

		/// <summary>
		/// NonSerialized keeps Unity from serializing the list, and OdinSerialize has Odin's
		/// serializer store it instead.
		/// </summary>
		[System.NonSerialized, Space, OdinSerialize]
		public List<ControllerGlyphSet> _controllerGlyphSets;

		/// <summary>
		/// Gets the glyph for the specified controller element id.
		/// </summary>
		public string GetGlyph_RichText( Guid controllerGuid, int controllerElementId )
		{
			// Every lookup failure logs an error and returns string.Empty, so callers get an empty
			// string rather than null.
			var controller = GetGlyphSet( controllerGuid );
			if ( controller == null )
			{
				controller = GetGlyphSet( XB1_GUID );
				if ( controller == null )
				{
					Debug.LogError( DEBUG_HEADER + string.Format( "Controller entry for guid [{0}] not found.", XB1_GUID ) );
					return string.Empty;
				}
			}
				
			var key = "";

			// The first map whose ElementId matches wins, and an entry with empty SpriteText is
			// treated the same as no match.
			for ( var i = 0; i < controller.ElementGlyphMaps.Count; i++ )
			{
				var entry = controller.ElementGlyphMaps[i];
				if ( entry.ElementId == controllerElementId )
				{
					key = entry.SpriteText;
					break;
				}
			}
				
			if ( string.IsNullOrEmpty( key ) )
			{
				Debug.LogError( DEBUG_HEADER + string.Format( "Controller element id [{0}] key not found for controller guid [{1}]", controllerElementId, controllerGuid ) );
				return string.Empty;
			}
				
			return key;
		}

		private ControllerGlyphSet GetGlyphSet( Guid guid )
		{
			for ( var i = 0; i < _controllerGlyphSets.Count; i++ )
			{
				var controller = _controllerGlyphSets[i];
				if ( controller.Guid == guid )
				{
					return controller;
				}
			}

			return null;
		}

		private string GetPlatformAssetPrefix( string controllerName )
		{
			// Upper-casing makes the checks case-insensitive, and the first match in order wins.
			// For example, "Sony DualShock 4" gives DS4, and a name matching none gives
			// string.Empty.
			controllerName = controllerName.ToUpper();

			if ( controllerName.Contains( "XBOX 360" ) )
			{
				return "XB360";
			}

			else if ( controllerName.Contains( "XBOX ONE" ) )
			{
				return "XB1";
			}

			else if ( controllerName.Contains( "DUALSHOCK 4" ) )
			{
				return "DS4";
			}

			else if ( controllerName.Contains( "DUALSHOCK 3" ) )
			{
				return "DS3";
			}

			else if ( controllerName.Contains( "STEAM" ) )
			{
				return "STEAM";
			}

			return string.Empty;
		}

	}

}

/*
 * Stores player 0's Rewired mouse and keyboard maps in the options data and restores them when
 * options load. Awake subscribes to Options.PreSave and Options.Loaded, and OnDestroy removes both
 * handlers. Before a save, each map's JSON is collected under MouseMaps and KeyboardMaps, and the
 * serialized result is written to InputSettings.RewiredJsonData. On load, the Input.RewiredData
 * object is read, either directly or through its ControllerMaps child. Each map type present
 * replaces player 0's maps of that type. Afterwards every player in RewiredUtilities.Players gets
 * two fixed mouse action mappings where they are missing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using System;
using Prinelix;
using Prinelix.Serialization.Json;

namespace Prinelix
{
    [Serializable]
    public class ControllerAssignment
    {
        public string ControllerName;
        public string ControllerGuid;
        public int PlayerId;
    }

    public class RewiredOptions : MonoBehaviour
    {
        // Use this for initialization
        void Awake()
        {
            Options.PreSave += Options_PreSave;
            Options.Loaded += Options_Loaded;
        }

        void OnDestroy()
        {
            Options.PreSave -= Options_PreSave;
            Options.Loaded -= Options_Loaded;
        }

        void Options_PreSave()
        {
            SaveRewiredSettings();
        }

        void Options_Loaded( JObject data )
        {
            LoadRewiredSettings( data );
        }

        void SaveRewiredSettings()
        {
            // Only player 0's maps are saved.
            PlayerSaveData psd = ReInput.players.GetPlayer( 0 ).GetSaveData( false );
            JObject rewiredData = new JObject();

            // Mouse maps
            JObject mouseMapsData = new JObject();
            foreach ( var mouseMapSaveData in psd.mouseMapSaveData )
            {
                // Each map's JSON string is wrapped in a JObject and added as a child.
                // LoadControllerMaps later turns these children back into strings with ToString.
                JObject mouseMapData = new JObject( mouseMapSaveData.map.ToJsonString() );
                mouseMapsData.Add( mouseMapData );
            }
            rewiredData.AddField( "MouseMaps", mouseMapsData );

            // Keyboard maps
            JObject keyboardMapsData = new JObject();
            foreach ( var keyboardMapSaveData in psd.keyboardMapSaveData )
            {
                JObject keyboardMapData = new JObject( keyboardMapSaveData.map.ToJsonString() );
                keyboardMapsData.Add( keyboardMapData );
            }
            rewiredData.AddField( "KeyboardMaps", keyboardMapsData );

            // Save
            Options.InputSettings.RewiredJsonData = rewiredData.ToString();
        }

        public void LoadRewiredSettings(JObject data)
        {
            // A missing Input or RewiredData object is logged as an error and nothing is changed.
            JObject inputSettings = data.GetField( "Input" );
            if ( inputSettings == null || inputSettings.IsNull() )
            {
                Debug.LogError( "LoadRewiredSettings:: Null or empty." );
                return;
            }

            JObject rewiredData = inputSettings.GetField( "RewiredData" );
            if ( rewiredData == null || rewiredData.IsNull() )
            {
                Debug.LogError( "LoadRewiredSettings:: Null or empty." );
                return;
            }

            // Transition from deletion of stored custom rewired input to using the developer's recommended JSON-based serialization system.
            JObject controllerMapsData = rewiredData.GetField( "ControllerMaps" ) ?? rewiredData;

            // When there is no ControllerMaps child, rewiredData itself is passed on, so both
            // layouts reach the same loader.
            LoadControllerMaps( controllerMapsData );
        }

        void LoadControllerMaps(JObject controllerMapsData)
        {
            // This case is logged as a warning, and the missing-assignment step below is skipped
            // as well.
            if ( controllerMapsData == null || controllerMapsData.IsNull() )
            {
                Debug.LogWarning( "LoadControllerMaps:: Null or empty." );
                return;
            }

            Rewired.Player player = ReInput.players.GetPlayer( 0 );

            JObject mouseMapsData = controllerMapsData.GetField( "MouseMaps" );
            if ( mouseMapsData != null && !mouseMapsData.IsNull() )
            {
                Debug.Log( "LoadControllerMaps:: Loading saved mouse maps.." );
                // Maps are replaced only when this type was saved: the current mouse maps are
                // cleared, the saved JSON strings are added, and enabled states are refreshed. A
                // missing MouseMaps leaves the current maps in place.
                List<string> mouseMapsJson = mouseMapsData.Children.Select( data => data.ToString() ).ToList();
                player.controllers.maps.ClearMaps( ControllerType.Mouse, false );
                player.controllers.maps.AddMapsFromJson( ControllerType.Mouse, 0, mouseMapsJson );
                player.RefreshMapsEnabled( ControllerType.Mouse );
            }

            JObject keyboardMapsData = controllerMapsData.GetField( "KeyboardMaps" );
            if ( keyboardMapsData != null && !keyboardMapsData.IsNull() )
            {
                Debug.Log( "LoadControllerMaps:: Loading saved keyboard maps.." );
                // Keyboard maps follow the same rule: they are replaced only when present.
                List<string> keyboardMapsJson = keyboardMapsData.Children.Select( data => data.ToString() ).ToList();
                player.controllers.maps.ClearMaps( ControllerType.Keyboard, false );
                player.controllers.maps.AddMapsFromJson( ControllerType.Keyboard, 0, keyboardMapsJson );
                player.RefreshMapsEnabled( ControllerType.Keyboard );
            }

            FixMissingInputAssignments();
        }

        /// <summary>
        /// Runs for every player in RewiredUtilities.Players, not just player 0. Each mapping is
        /// added only when MapCategoryHasAction reports it missing, so repeated loads do not
        /// duplicate it.
        /// </summary>
        static void FixMissingInputAssignments()
        {
            foreach ( var player in RewiredUtilities.Players )
            {
                if ( !player.MapCategoryHasAction( ControllerType.Mouse, 0, 81, 3, 15 ) )
                {
                    player.CreateActionElementMap( ControllerType.Mouse, 0, 81, 3, 15 );
                }

                if ( !player.MapCategoryHasAction( ControllerType.Mouse, 0, 82, 4, 15 ) )
                {
                    player.CreateActionElementMap( ControllerType.Mouse, 0, 82, 4, 15 );
                }
            }
        }
    }
}

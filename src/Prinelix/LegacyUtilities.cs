/*
 * Converts data from older save layouts while loading. LoadPlayer spots the older player format by
 * a top-level CraftingCombinations field. When it is present, its combination list is placed under
 * a Crafter field on every player in the registry data before that data goes to
 * PlayerRegistry.Load; otherwise the registry data is loaded as it is. Two helpers read a player
 * position and a zone id that older saves stored at world level. A third unlocks gyrocopter
 * crafting combinations implied by trophies that are already unlocked.
 */
using System.Linq;
using Prinelix.Crafting;
using Prinelix.Serialization.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using JObject = Prinelix.Serialization.Json.JObject;

namespace Prinelix
{
    public static class LegacyUtilities
    {
        public static void LoadPlayer(JObject persistentData)
        {
            // Any data containing this field takes the legacy path and returns without running the
            // normal load below.
            if (persistentData.GetField("CraftingCombinations") != null)
            {
                LoadPre_64_04_Player(persistentData);
                return;
            }
            
            PlayerRegistry.Load(persistentData.GetField(nameof(PlayerRegistry)));
        }

        private static void LoadPre_64_04_Player(JObject persistentData)
        {
            JObject combinations = persistentData["CraftingCombinations"]["Combinations"];
            // One Crafter object wrapping the combinations is built once and added to each player,
            // so every player receives the same combination list.
            var crafter = new JObject();
            crafter.AddField("Combinations", combinations);

            var playerRegistry = persistentData.GetField(nameof(PlayerRegistry));
            // Each child of the registry data is treated as one player's object.
            foreach (JObject player in playerRegistry.Children)
            {
                player.AddField("Crafter", crafter);
            }

            Debug.Log("LegacyUtilities:: Loading pre-0.64.04 player data...");
            PlayerRegistry.Load(playerRegistry);
        }
        
        public static bool LoadStrandedWorldPlayerPosition_PreCoop( JObject data, out Vector3 position )
        {
            // position stays zero whenever the field is absent, and the returned bool tells the
            // caller whether to use it.
            position = Vector3.zero;
            var jPosition = data.GetField( "PlayerPosition" );
            if( jPosition != null )
            {
                position = JSerializer.Deserialize<Vector3>( jPosition );
                return true;
            }

            return false;
        }
        
        public static bool LoadStrandedWorldPlayerZoneId_PreCoop( JToken data, out string zoneId )
        {
            zoneId = string.Empty;
            // Uses a Newtonsoft JToken rather than the project's JObject. When data is a
            // Newtonsoft JObject, a missing key yields null, which leads to the false return.
            var jPosition = data["PlayerZoneId"];
            if( jPosition != null )
            {
                zoneId = jPosition.ToObject<string>();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Between V0.64.04 and V0.64.05, gyro related crafting combinations needed more granularity.
        /// Checks if completed craft mission and unlocks the new gyro component crafting combination.
        /// For saves with version earlier than 0.64.04 that had worlds that unlocked gyro components.
        /// </summary>
        public static void LoadCompletedMissionGyroPieces(CraftingCombinations craftingCombinations)
        {
            // Combinations are matched by exact Name, and a name that is not present is skipped.
            // Each unlocked trophy unlocks two combinations and nothing is ever locked, so running
            // this again changes nothing.
            var trophy = craftingCombinations.Combinations.FirstOrDefault(combo => combo.Name == "EEL TROPHY");
            if (trophy != null && trophy.Unlocked)
            {
                var gyroFrame = craftingCombinations.Combinations.FirstOrDefault(combo => combo.Name == "GYROCOPTER FRAME");
                if (gyroFrame != null && !gyroFrame.Unlocked)
                {
                    gyroFrame.Unlocked = true;
                }

                var gyroPropellerCenter = craftingCombinations.Combinations.FirstOrDefault(combo => combo.Name == "AIRCRAFT ENGINE PART");
                if (gyroPropellerCenter != null && !gyroPropellerCenter.Unlocked)
                {
                    gyroPropellerCenter.Unlocked = true;
                }
            }
            
            var sharkTrophy = craftingCombinations.Combinations.FirstOrDefault(combo => combo.Name == "SHARK TROPHY");
            if (sharkTrophy != null && sharkTrophy.Unlocked)
            {
                var gyroMotor = craftingCombinations.Combinations.FirstOrDefault(combo => combo.Name == "GYROCOPTER MOTOR");
                if (gyroMotor != null && !gyroMotor.Unlocked)
                {
                    gyroMotor.Unlocked = true;
                }

                var gyroTailComponent = craftingCombinations.Combinations.FirstOrDefault(combo => combo.Name == "AIRCRAFT RUDDER PART");
                if (gyroTailComponent != null && !gyroTailComponent.Unlocked)
                {
                    gyroTailComponent.Unlocked = true;
                }
            }
            
            var squidTrophy = craftingCombinations.Combinations.FirstOrDefault(combo => combo.Name == "SQUID TROPHY");
            if (squidTrophy != null && squidTrophy.Unlocked)
            {
                var gyroRotors = craftingCombinations.Combinations.FirstOrDefault(combo => combo.Name == "GYROCOPTER ROTORS");
                if (gyroRotors != null && !gyroRotors.Unlocked)
                {
                    gyroRotors.Unlocked = true;
                }

                var gyroRotorsHorizontalComponent = craftingCombinations.Combinations.FirstOrDefault(combo => combo.Name == "AIRCRAFT PROPELLER PART");
                if (gyroRotorsHorizontalComponent != null && !gyroRotorsHorizontalComponent.Unlocked)
                {
                    gyroRotorsHorizontalComponent.Unlocked = true;
                }
            }
        }
        
    }
}

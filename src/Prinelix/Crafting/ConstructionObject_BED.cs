/*
 * Runs a bed's sleep-or-save flow. Interact first requires that no player is in a vehicle and that
 * every player is over land. It then freezes time and puts the input maps into a dialogue state.
 * The dialogue's three buttons lead to DoSleep, DoSave and DoCancel, and each of these first calls
 * HideDialogue to undo the freeze. DoSleep checks height, grouping, elapsed time and hour, then
 * starts Sleep_Sequence locally with one random value and sends that value to peers so they run
 * the same sequence. The sequence fades out, moves the game clock to a randomized sunrise, stores
 * the wake time in a static field that Save and Load persist, and fades back in. The session busy
 * flag is set when the dialogue opens and cleared on the exit paths.
 */
using System;
using System.Collections.Generic;
using Prinelix.Events;
using static Prinelix.Player;
using Prinelix.Serialization.Json;
using Prinelix.UI;
using Prinelix.Utilities;
using Renmelia;
using MEC;
using static Prinelix.PlayerSkills;
using Rewired;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class ConstructionObject_BED : ConstructionObject
    {
        #region Constants

        private const float SLEEP_TIME  = 9;
        /// <summary>
        /// DoSleep compares GameTime.GetHoursSince(_LastTimeSlept) against this value. Start seeds
        /// the last sleep time this many hours in the past.
        /// </summary>
        private const float MINIMUM_HOURS_BETWEEN_SLEEP = 4;

        #endregion // Constants



        #region Static Variables

        /// <summary>
        /// This field is static, so all beds share one sleep timer. Each bed's Start and each Load
        /// overwrites it.
        /// </summary>
        private static DateTime _LastTimeSlept;

        #endregion // Static Variables



        #region Member Variables

        private ICheckBounds _boundsChecker;

        /// <summary>
        /// Holds the open dialogue. OnPlayerDisconnect uses a non-null value to know there is a
        /// dialogue to tear down.
        /// </summary>
        private DialogueBoxViewAdapter      saveDialogueBox;

        /// <summary>
        /// This is true while Sleep_Sequence runs. While it is set, Interact is refused and the
        /// interaction prompt is blank.
        /// </summary>
        private bool                        _isSleeping;

        #endregion // Member Variables



        #region UI

        public override string GetInteractionDescription(int playerId, IBase obj)
        {
            if (_isSleeping)
                return string.Empty;

            // Uses the same -0.5 height threshold that DoSleep uses to refuse sleeping underwater.
            if (transform.position.y > -0.5f)
                return "ITEM_INTERACTION_DESCRIPTION_SLEEP_SAVE";

            return string.Empty;
        }

        #endregion // UI


        #region Constructor


        protected override void Start()
        {
            base.Start();

            // A null singleton casts to null, so the ?? falls back to the shared null-object
            // bounds checker.
            _boundsChecker       = (ICheckBounds)Singleton<StrandedWorld>.Instance	?? NullObject<NullCheckBounds>.Instance;

            // Moves the last sleep time back by the minimum gap. For example, at 22:00 it is set
            // to 18:00, GetHoursSince gives 4, which is not below 4, so the first sleep is allowed
            // at once.
            _LastTimeSlept = DateTimeTools.RemoveHours(GameTime.Now, MINIMUM_HOURS_BETWEEN_SLEEP);

            // When the end-game sequence starts, the bed can no longer be used or picked up.
            EventManager.AddListener<EndGameSequenceEvent>(AbortInteraction);

            // A pickupable bed rests at LOD 1. Hold switches it to LOD 0 while it is held and back
            // to 1 when it is released.
            if (CanPickUp && LodGroup != null)
                SetLOD(1);
        }

        private void AbortInteraction(EndGameSequenceEvent e)
        {
            CanInteract = false;
            CanPickUp   = false;
        }

        public override void Hold(bool holding)
        {
            base.Hold(holding);

            SetLOD(holding ? 0 : 1);
        }

        #endregion // Constructor



        #region Interactions

        public override bool Interact(IPlayer player)
        {
            // Only the owning client handles the interaction.
            if (!player.IsOwner)
                return false;

            if (_isSleeping)
                return false;

            player.Movement.StopAutoWalk();

            // The vehicle check is done separately so the refusal message can name vehicles.
            // Message keys also differ between standalone and co-op.
            var anyPlayerInVehicle = AnyPlayerUsingVehicle();

            // LAND CHECK
            bool allPlayersOverLand = AllPlayersOverLand();

            if (anyPlayerInVehicle || !allPlayersOverLand)
            {
                string messageKey;

                if (Game.Mode == GameMode.STANDALONE)
                    messageKey = anyPlayerInVehicle ? "BED_NTF_CANT_SAVE_VEHICLE_DESC" : "BED_NTF_CANT_SAVE_DESC";
                else
                    messageKey = anyPlayerInVehicle ? "BED_NTF_CANT_SAVE_VEHICLE_COOP_DESC" : "BED_NTF_CANT_SAVE_COOP_DESC";

                LocalizedNotification.Post(player, NotificationPriority.Immediate, 4, messageKey);
                return false;
            }

            // A time scale of 0 means the game is already paused, so no second dialogue opens. The
            // method still returns true.
            if (Time.timeScale != 0.0f)
            {
                ShowDialogue(player);
            }

            return true;
        }

        /// <summary>
        /// Freezes time, disables input for every other player, and swaps this player's
        /// CommonActions map for the BedDialog map. HideDialogue reverses each of these steps.
        /// </summary>
        private void ShowDialogue(IPlayer player)
        {
            Time.timeScale = 0.0f;

            // Go through each player and disable all maps
            RewiredUtilities.DisableMaps(RewiredUtilities.GetOtherPlayers(player.Input));

            // Enable only BedDialog Map
            RewiredUtilities.SetAndCacheMapsEnabled(player.Input, enabled: false, mapCategory: RewiredUtilities.MapCategory.CommonActions);
            RewiredUtilities.SetAndCacheMapsEnabled(player.Input, enabled: true, mapCategory: RewiredUtilities.MapCategory.BedDialog);

            RewiredUtilities.SetCursorEnabled(player.Input, true);
            // Marks the session busy. The chosen button's handler, or a disconnect, is responsible
            // for clearing it.
            MultiplayerMng.UpdateSessionToken_IsBusy(true);

            saveDialogueBox = UI.DialogueBox.Show(player.Input, "BED_DB_SLEEP_TITLE", "BED_DB_SLEEP_SAVE_DESC", "BED_DB_BUTTON_SLEEP", "BED_DB_BUTTON_SAVE", "BED_DB_BUTTON_CANCEL");
            // Sleep is the accept button, Save is the decline button and Cancel is the cancel
            // button. Each lambda captures the player who opened the dialogue.
            saveDialogueBox.Accept  += () => { DoSleep(player); };
            saveDialogueBox.Decline += () => { DoSave (player); };
            saveDialogueBox.Cancel  += () => { DoCancel(player); };
        }

        private void DoSave(IPlayer player)
        {
            // The dialogue is hidden first, so time scale and input are restored before any
            // refusal or save.
            HideDialogue(player);

            // The knocked-out check applies only in multiplayer. A refusal clears the busy flag
            // here because no save will follow.
            if (Game.Mode.IsMultiplayer() && AnyPlayerKnockedOut())
            {
                LocalizedNotification.Post(player, NotificationPriority.Low, 4, "BED_NTF_CANT_SAVE_KNOCKED_OUT");
                MultiplayerMng.UpdateSessionToken_IsBusy(false);
                return;
            }

            // The master saves directly. Any other peer posts ReplicateSave, and the master clears
            // the busy flag in SaveOnMaster.
            if (Game.Mode.IsMaster())
            {
                // Save only
                SaveOnMaster();
            }
            else
            {
                // Tell master to save
                new ReplicateSave().Post();
            }
        }

        private static void SaveOnMaster()
        {
            // This guard makes a ReplicateSave received by a non-master peer do nothing.
            if (!Game.Mode.IsMaster())
                return;

            SaveManager.Save(Game.Mode, true);
            
            MultiplayerMng.UpdateSessionToken_IsBusy(false);
        }

        private void DoCancel(IPlayer player)
        {
            HideDialogue(player);

            MultiplayerMng.UpdateSessionToken_IsBusy(false);
        }

        protected override void OnPlayerDisconnect(PlayerDisconnectedEvent disconnectedEvent)
        {
            // Tears down an open dialogue and restores the local player's input and time scale
            // when any player disconnects.
            if (saveDialogueBox != null)
            {
                saveDialogueBox.Destroy();
                HideDialogue(PlayerRegistry.LocalPlayer);
                MultiplayerMng.UpdateSessionToken_IsBusy(false);
            }

            base.OnPlayerDisconnect(disconnectedEvent);
        }

        private void HideDialogue(IPlayer player)
        {
            // Time scale is set back to 1 whatever it was before the dialogue opened.
            Time.timeScale = 1.0f;

            // Restore the maps that were disabled when we started the dialog.
            RewiredUtilities.RestoreMapsEnabled(RewiredUtilities.GetOtherPlayers(player.Input));

            // Disable BedDialog map.        
            RewiredUtilities.SetAndCacheMapsEnabled(player.Input, enabled: false, mapCategory: RewiredUtilities.MapCategory.BedDialog);

            // Enable CommonActions Map
            RewiredUtilities.SetAndCacheMapsEnabled(player.Input, enabled: true, mapCategory: RewiredUtilities.MapCategory.CommonActions);

            RewiredUtilities.SetCursorEnabled(player.Input, false);
        }

        private void DoSleep(IPlayer player)
        {
            // The checks run in order: underwater, grouping, elapsed time, then hour. The first
            // one that fails notifies the player, clears the busy flag and stops.
            HideDialogue(player);

            if (transform.position.y <= -0.5f)
            {
                LocalizedNotification.Post(player, NotificationPriority.Low, 4, "BED_NTF_CANT_SLEEP_UNDERWATER_DESC");
                MultiplayerMng.UpdateSessionToken_IsBusy(false);
                return;
            }

            if (!AllPlayersInProximity(player))
            {
                LocalizedNotification.Post(player, NotificationPriority.Low, 4, "BED_NTF_CANT_SLEEP_APART_DESC");
                MultiplayerMng.UpdateSessionToken_IsBusy(false);
                return;
            }

            if (GameTime.GetHoursSince(_LastTimeSlept) < MINIMUM_HOURS_BETWEEN_SLEEP)
            {
                LocalizedNotification.Post(player, NotificationPriority.Low, 4, "BED_NTF_CANT_SLEEP_DESC");
                MultiplayerMng.UpdateSessionToken_IsBusy(false);
                return;
            }

            // Sleep is allowed only when the hour is 4 or earlier, or 18 or later. For example,
            // 17.5 is refused, while 18.0 and 4.0 are both allowed.
            float currentHour = Singleton<GameTime>.Instance.MilitaryTime;
            if (currentHour > 4 && currentHour < 18)
            {
                LocalizedNotification.Post(player, NotificationPriority.Low, 4, "BED_NTF_CANT_SLEEP_NIGHT");
                MultiplayerMng.UpdateSessionToken_IsBusy(false);
                return;
            }

            // Add some random variation
            float randomValue = UnityEngine.Random.value; // Random value is generated on a single client and will be propagated to all the peers
            ReplicatedSleep_Sequence(randomValue);
        }

        /// <summary>
        /// Every peer runs this in the RealtimeUpdate segment. IsBusy is a counter, incremented
        /// here and decremented at the end for each player, and CommonActions is disabled for all
        /// players in between.
        /// </summary>
        private IEnumerator<float> Sleep_Sequence(float randomValue)
        {
            RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, enabled: false, mapCategory: RewiredUtilities.MapCategory.CommonActions);

            _isSleeping = true;

            foreach ( IPlayer player in PlayerRegistry.AllPlayers )
            {
                player.Movement.IsBusy++;
            }

            Singleton<Fader>.Instance.FadeOut(3, FadeMode.Solid, null);

            float timer = 0;

            // Three-second fade-out that lowers the volume by 0.333 per second. The volume is then
            // set to exactly 0 to remove any frame-rounding leftover.
            while (timer < 3.0f)
            {
                timer += Time.deltaTime;

                AudioListener.volume -= 0.333f * Time.deltaTime;

                yield return 0;
            }

            AudioListener.volume = 0.0f;
            
            // Evening: skip to midnight
            if (Singleton<GameTime>.Instance.MilitaryTime > 18.0f)  //  18:00h
            {
                float hoursToSkip = 24 - Singleton<GameTime>.Instance.MilitaryTime;

                // Shelter protection is applied before each jump in the clock.
                CheckShelter();

                Singleton<GameTime>.Instance.MilitaryTime += hoursToSkip;

                yield return Timing.WaitForSeconds(0.5f);
            }


            // Nighttime: set to sunrise + random (4am + random)
            float sunriseTime = 4 + randomValue * 3;

            if (Singleton<GameTime>.Instance.MilitaryTime < sunriseTime)
            {
                float hoursToSkip = sunriseTime - Singleton<GameTime>.Instance.MilitaryTime;

                CheckShelter();

                Singleton<GameTime>.Instance.MilitaryTime += hoursToSkip;
            }

            yield return Timing.WaitForSeconds(1.5f);

            // Recorded after the clock moves, so the next minimum gap is measured from the wake
            // time.
            _LastTimeSlept = GameTime.Now;

            Singleton<Fader>.Instance.FadeIn(3, FadeMode.Solid, null);

            timer = 0;

            while (timer < 3.0f)
            {
                timer += Time.deltaTime;

                AudioListener.volume += 0.333f * Time.deltaTime;

                yield return 0;
            }

            // Volume is set back to exactly 1 after the fade-in rounding.
            AudioListener.volume = 1.0f;

            _isSleeping = false;

            foreach ( IPlayer player in PlayerRegistry.AllPlayers )
            {
                player.Movement.IsBusy--;
            }

            RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, enabled: true, mapCategory: RewiredUtilities.MapCategory.CommonActions);

            // Clears the busy flag on each peer that ran the sequence.
            MultiplayerMng.UpdateSessionToken_IsBusy(false);
        }

        /// <summary>
        /// Sets sunburn protection only for players who already have a Sunburn effect, and only
        /// when this bed's crafting type is the shelter bed. It never sets protection back to
        /// false.
        /// </summary>
        private void CheckShelter()
        {
            foreach (IPlayer player in PlayerRegistry.AllPlayers)
            {
                Sunburn sunburn = player.Statistics.GetPlayerEffect<Sunburn>();
                if (sunburn != null)
                {
                    if (CraftingType.InteractiveType == InteractiveType.CRAFTING_BED_SHELTER)
                        sunburn.Protected = true;
                }
            }
        }

        /// <summary>
        /// A player fails the land check in any of these cases: the player has no zone (open
        /// water), is in a mission zone other than the end-game zone, the downward ray finds no
        /// terrain within 256 units, or the ray hits terrain below y -5.
        /// </summary>
        private bool AllPlayersOverLand()
        {
            Zone endGameZone = Singleton<StrandedWorld>.Instance.FindEndGameZone();
            
            foreach (IPlayer player in PlayerRegistry.AllPlayers)
            {
                Zone playerZone = StrandedWorld.GetZone(player.Movement.transform.position);

                if (playerZone == null || (playerZone.Biome == Zone.BiomeType.MISSION && playerZone != endGameZone))
                {
                    // Player is in the water or in a mission zone other than the endgame zone
                    return false;
                }

                RaycastHit hitInfo;
                // The layer mask limits the raycast to the terrain layer, so buildings and other
                // objects under the player are ignored.
                bool overTerrain = Physics.Raycast(player.Movement.transform.position, Vector3.down, out hitInfo, 256.0f, 1 << Layers.TERRAIN);
                if (!overTerrain)
                {
                    // Player is not over terrain at all
                    return false;
                }

                if (hitInfo.point.y < -5)
                {
                    // Player is over the ocean *floor*. This is needed because some islands can't make it to the floor.
                    return false;
                }
            }

            // All players are on land.
            return true;
        }

        /// <summary>
        /// Standalone always passes. In multiplayer, every player, including the initiator at
        /// distance 0, must be within 3 units of the initiator.
        /// </summary>
        private bool AllPlayersInProximity(IPlayer player)
        {
            if (Game.Mode == GameMode.STANDALONE)
                return true;

            foreach (IPlayer otherPlayer in PlayerRegistry.AllPlayers)
            {
                if ( (player.transform.position - otherPlayer.transform.position).magnitude > 3.0f )
                    return false;
            }
            
            return true;
        }

        private bool AnyPlayerUsingVehicle()
        {
            foreach (IPlayer player in PlayerRegistry.AllPlayers)
            {
                if ( player.Movement.CheckVehicle() )
                    return true;
            }

            return false;
        }

        private bool AnyPlayerKnockedOut()
        {
            // Null or destroyed registry entries are skipped instead of counting as knocked out.
            foreach ( Player player in PlayerRegistry.AllPlayers )
            {
                if (player.IsNullOrDestroyed())
                {
                    continue;
                }

                if (player.Statistics.KnockedOut)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion // Interactions



        #region Serialization

        /// <summary>
        /// Stores the shared sleep time and the drag and pickup flags next to the base object data.
        /// </summary>
        public override JObject Save()
        {
            JObject data = base.Save();

            data.AddField("LastTimeSlept", JSerializer.Serialize(_LastTimeSlept));
            data.AddField("canDrag", JSerializer.Serialize(CanDrag));
            data.AddField("canPickup", JSerializer.Serialize(CanPickUp));

            return data;
        }

        public override void Load(JObject data)
        {
            base.Load(data);

            // LastTimeSlept is read with no presence check, and the result overwrites the static
            // value shared by all beds.
            _LastTimeSlept = JSerializer.Deserialize<DateTime>(data.GetField("LastTimeSlept"));

            // The canDrag and canPickup fields are optional. If either is missing, the current
            // flag keeps its value.
            JObject dragObj = data.GetField("canDrag");
            if (dragObj != null) CanDrag = dragObj.GetValue<bool>();

            JObject pickupObj = data.GetField("canPickup");
            if (pickupObj != null) CanPickUp = pickupObj.GetValue<bool>();
        }

        #endregion // Serialization
        

        #region Replication

        /// <summary>
        /// Sent by a non-master peer that chose Save. It triggers a save wherever SaveOnMaster
        /// passes its master check.
        /// </summary>
        private class ReplicateSave : MultiplayerMessage
        {
            public override void OnPeer()
            {
                ConstructionObject_BED.SaveOnMaster();
            }
        }

        /// <summary>
        /// Carries the bed reference and the random value, so each peer runs the same sleep
        /// sequence and reaches the same sunrise time.
        /// </summary>
        private class ReplicateSleep_Sequence : MultiplayerMessage
        {
            [Replicate]
            public ConstructionObject_BED  Bed;
            [Replicate]
            public float                   RandomValue;

            public override void OnPeer()
            {
                Timing.RunCoroutine( Bed.Sleep_Sequence( RandomValue ) , Segment.RealtimeUpdate);
            }
        }

        /// <summary>
        /// Starts the sequence locally first. The replication message is posted only in
        /// multiplayer.
        /// </summary>
        private void ReplicatedSleep_Sequence(float randomValue)
        {
            Timing.RunCoroutine(Sleep_Sequence(randomValue), Segment.RealtimeUpdate);

            if (Game.Mode.IsMultiplayer())
            {
                new ReplicateSleep_Sequence
                {
                    Bed = this,
                    RandomValue = randomValue
                }.Post();
            }
        }

        #endregion // Replication
    }
}

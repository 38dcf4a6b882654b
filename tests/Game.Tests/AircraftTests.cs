// The end game from the start: the aircraft on its island repaired at its stations, then flown from its cockpit to its crash,
// whose credits end at the main menu.
using Host;
using Prinelix;
using Prinelix.Intro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AircraftTests : GameTest
    {
        public AircraftTests(Xunit.Abstractions.ITestOutputHelper output) : base(output)
        {
        }

        [Fact]
        public void TheAircraftsStationsUsedWithTheirItemsTickItsChecklistAndItsCockpitStepsFlyItToTheCrashAndTheCreditsBackToTheMenu()
        {
            Photon.Bolt.BoltNetwork.ShutdownImmediate();
            PlayerRegistry.Clear();
            var host = new GameHost();
            // Without the tutorial, whose checklist would keep the aircraft's from showing; the coconut taken from the beach,
            // and the 2.3 km flown to the aircraft's island.
            Player player = WorldTests.NewGame(host, "click OptionsButton", "click TutorialButton", "click ApplyButton", "click BackButton");
            foreach (string line in new[] { "key W", "look 23 -10", "key E", "look -23 10", "dev.god", "look 13.64 0", "key W+LeftShift 31", "dev.god", "look -13.64 0" })
                host.Run(line);
            Assert.Equal(InteractiveType.FOOD_COCONUT_DRINKABLE, player.Holder.CurrentObject.CraftingType.InteractiveType);
            string shown = host.Run("screen");
            Assert.Contains("MessageLabel: AIRCRAFT_NTF_THIS_COULD_BE_MY_ESCAPE", shown);
            Assert.Contains("View/DescriptionLabel: AIRCRAFT_OBJECTIVE_FUEL", shown);
            var objectives = SceneWiring.Get<ObjectiveBase[]>(Object.FindObjectOfType<AircraftObjectives>(), "_objectives");
            // The food station (60 degrees west) takes the coconut; then each item on the ground is picked up and used on the
            // station 20 degrees east of it (the water bottle, which stays in the hands, put away).
            host.Run("look -20 0");
            Assert.Contains("ItemNameLabel: AIRCRAFT_STATION_FOOD", host.Run("screen"));
            host.Run("key E 0.6");
            Assert.True(objectives[0].IsCompleted);
            foreach (string line in new[] { "look 6.67 -11", "key E", "look 6.67 11", "key E 0.6", "key H", "look 6.67 -11", "key E", "look 6.67 11", "key E 0.6",
                "look 6.67 -11", "key E", "look 6.67 11", "key E 0.6", "key F1 5", "look -20 0", "key E 0.6" })
                host.Run(line);
            Assert.All(objectives, o => Assert.True(o.IsCompleted));
            // All done, the go-home interaction ahead opens its dialogue; yes takes the player into the cockpit.
            shown = host.Run("screen");
            Assert.Contains("DescriptionLabel: AIRCRAFT_OBJECTIVE_GO_HOME", shown);
            Assert.Contains("Title: AIRCRAFT_DB_GO_HOME_TITLE", shown);
            host.Run("click AIRCRAFT_DB_BUTTON_YES");
            host.Run("key F1 26");
            Assert.IsType<Interactive_AIRCRAFT_COCKPIT>(player.User.Controller.Raycaster.CurrentObject);
            // Its five steps, each E once the last one's sequence is done: the launch, and the flight, which ends in the crash.
            foreach (string line in new[] { "key E 0.6", "key F1 16", "key E 0.6", "key F1 13", "key E 0.6", "key F1 16", "key E 0.6", "key F1 14", "key E 0.6", "key F1 35" })
                host.Run(line);
            Assert.True(player.Movement.IsInEndGameScene);
            // The crash scene: the world turned off, the end's achievement recorded; the credits roll and end at the main menu.
            host.Run("key F1 60");
            Assert.False(Object.FindObjectOfType<StrandedWorld>(true).gameObject.activeSelf);
            Assert.True(SceneWiring.Get<bool[]>(player.GetComponent<Achievements>(), "_achieved")[(int)Prinelix.AccountServices.EAchievement.OUT_OF_THE_FRYING_PAN]);
            Assert.Contains("Scene: MainMenu", host.Run("key F1 60"));
            Assert.Contains("Label: MAIN_MENU_BUTTON_PLAY_DESC", host.Run("screen"));
        }
    }
}

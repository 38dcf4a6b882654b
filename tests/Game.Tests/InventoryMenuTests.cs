// Jobs of the radial menus on the player's canvas: the inventory menu opens while its key is held and closes on release;
// the storage menu opens on a storage and closes.
using System.Reflection;
using Prinelix;
using Prinelix.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class InventoryMenuTests : GameTest
    {
        static InventoryRadialMenuViewAdapterBase RadialView(object presenter) =>
            HudTests.Field<InventoryRadialMenuViewAdapterBase>(HudTests.Field<object>(presenter, "_radialPresenter"), "_view");

        [Fact]
        public void TheInventoryMenuOpensWhileItsKeyIsHeldAndTheStorageMenuOpensAndCloses()
        {
            var player = HudTests.NewPlayer();
            EngineLoop.Step(60);
            var storage = player.PlayerUI.StoragePresenter;
            var inventory = HudTests.Field<InventoryMenuPresenter>(storage, "_inventoryMenuPresenter");
            var inventoryView = RadialView(inventory);
            Assert.False(inventoryView.Visible);

            Input.Hold(KeyCode.I);
            EngineLoop.Step(10);
            Assert.True(inventory.Open.IsOpen());
            Assert.True(inventoryView.Visible);
            Input.Release(KeyCode.I);
            EngineLoop.Step(10);
            Assert.False(inventory.Open.IsOpen());
            Assert.False(inventoryView.Visible);

            var storageView = RadialView(storage);
            var crate = new SlotStorage();
            crate.Initialize();
            // The key held on a storage (the rocker input: open while held).
            Input.Hold(KeyCode.I);
            storage.Show(crate);
            EngineLoop.Step(10);
            Assert.True(storage.Open.IsOpen());
            Assert.True(storageView.Visible);
            Assert.False(inventory.Open.IsOpen());
            Input.Release(KeyCode.I);
            EngineLoop.Step(10);
            Assert.False(storage.Open.IsOpen());
            Assert.False(storageView.Visible);
        }
    }
}

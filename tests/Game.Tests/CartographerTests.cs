// Job of the cartographer menu: it loads the saved world and shows its 49 maps on the world map.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prinelix.AccountServices;
using Prinelix;
using Prinelix.Terrain;
using Prinelix.UI;
using Prinelix.UI.MapEditor;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CartographerTests : GameTest
    {
        [Fact]
        public void TheCartographerShowsTheSavedWorldOnTheWorldMap()
        {
            var log = new List<string>();
            Application.logMessageReceived += (m, st, t) => { if (t == LogType.Exception) log.Add(m + "\n" + st); };
            Host.Scenes.RegisterData();
            PlayerRegistry.Clear();
            CartographerMenuPresenter cartographer = null;
            EngineLoop.Build(() =>
            {
                Host.SceneWiring.Create("Managers", null, typeof(ModFolderContentProvider), typeof(Prinelix.Language.SceneLocalization), typeof(Fader));
                Host.SceneWiring.Create("UserInterface", null, typeof(PersistentUserInterfaceProvider));
                cartographer = Host.SceneWiring.Create("Cartographer", null, typeof(CartographerMenuPresenter)).GetComponent<CartographerMenuPresenter>();
                var container = Object.FindObjectOfType<UCartographerMenuViewAdapter>().MapSlotsContainer;
                Host.SceneWiring.Add<ZoomComponent>(container.transform.parent.gameObject);
            });
            EngineLoop.Step();
            cartographer.CreateRandomWorld();

            cartographer.Show();
            EngineLoop.Step(60);
            var view = Object.FindObjectOfType<UCartographerMenuViewAdapter>();
            var slots = view.MapSlotsContainer.GetComponentsInChildren<UWorldMapSlot>();
            Assert.True(49 == slots.Length, string.Join("\n", log));
            for (int i = 0; i < slots.Length; i++)
            {
                Assert.Same(World.MapList[i], slots[i].Map);
                Assert.Equal((Vector3)World.GenerationZonePositons[i], slots[i].transform.localPosition);
            }
            Assert.False(slots[0].Map.EditorData.Valid);
            Assert.True(slots.Skip(1).Count(s => s.Map.EditorData.Valid) >= 48 - 4);
        }
    }
}

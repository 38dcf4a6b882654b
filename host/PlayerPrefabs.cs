// The start: the player's prefabs (Player, PlayerCamera, PlayerUI) as the prefab files hold them, put where the game loads them from.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Bolt;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.UI;
using Renmelia.Achievements;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    public static class PlayerPrefabs
    {
        /// <summary>How the prefab files nest the player's screen: the storage menu on the canvas; the speech bubble hidden.</summary>
        static PlayerPrefabs()
        {
            SceneWiring.Place(typeof(PlayerUI), "_canvas", "_storagePresenter");
            SceneWiring.Closed(typeof(PlayerSpeechViewAdapter), "_canvasGroup");
            // The climb prompt shows at a ladder only.
            SceneWiring.Closed(typeof(TMPHudViewAdapter), "_climbUI");
            // A recipe's canvas group holds its button (a locked recipe's takes no click).
            SceneWiring.Place(typeof(Prinelix.UI.Crafting.UCombinationButtonViewAdapter), "_canvasGroup", "_button");
            // The radial menus show and hide by their menu object; their pooled elements wait out of sight.
            foreach (Type radial in new[] { typeof(UStorageRadialMenuViewAdapter), typeof(UQuickCrafterRadialMenuViewAdapter) })
            {
                SceneWiring.Root(radial, "_menuGameObject");
                SceneWiring.Closed(radial, "_pooledElementContainer");
            }
        }

        /// <summary>Makes the prefabs that PlayerRegistry.CreateLocalPlayers instantiates: the player and its camera through
        /// Bolt's prefab database with the ragdolls, the HUD and the peerless copies through Resources.</summary>
        public static void Register()
        {
            // The player's own parts sit on its root object (Statistics and PlayerSkills require the Movement beside them);
            // the character rig and the rest are children.
            GameObject player = Prefab("Player", typeof(BoltEntity), typeof(Player), typeof(Movement), typeof(Statistics), typeof(Inventory),
                typeof(Holder), typeof(User), typeof(Interacter), typeof(Crafter), typeof(FireLighter), typeof(Skinner), typeof(Dragger),
                typeof(GameInputController), typeof(PlayerSkills), typeof(PlayerExperience), typeof(HotkeyController), typeof(Achievements),
                typeof(Audio), typeof(DeveloperMode), typeof(WatchController));
            var p = player.GetComponent<Player>();
            // The body is on the player's layer; the raycaster meets the layers that the world's objects are on (not the player's).
            player.layer = Layers.PLAYER;
            Set(player.GetComponentInChildren<Raycaster>(true), "_raycastingMask", (LayerMask)(1 << Layers.DEFAULT | 1 << Layers.TERRAIN | 1 << Layers.TERRAIN_OBJECTS
                | 1 << Layers.INTERACTIVE_OBJECTS | 1 << Layers.INTERACTIVE_TREES | 1 << Layers.CONSTRUCTIONS | 1 << Layers.CONSTRUCTIONS_SMALL | 1 << Layers.CONSTRUCTIONS_RAFTS));
            // The watch's views come from its asset bundle (WatchLoader), not the prefab: the bundle file holds the 2D watch and its 3D screen.
            foreach (string view in new[] { "_2dView", "_3dView" })
            {
                Object.DestroyImmediate(SceneWiring.Get<Component>(p.GetComponent<WatchController>(), view).gameObject, true);
                Set(p.GetComponent<WatchController>(), view, null);
            }
            GameObject watch = Prefab("View - 3D Watch", typeof(WatchScreenViewAdapter));
            // The watch's meshes and its screen, each with a blank material.
            foreach (Renderer r in watch.GetComponentsInChildren<Renderer>(true)) r.sharedMaterial = new Material((Shader)null) { name = r.name };
            var ui = Prefab("UI - Watch", typeof(TMPBeepiWatchViewAdapter)).GetComponent<TMPBeepiWatchViewAdapter>();
            // Its three pages, which the watch's cycle keys (. and ,) turn; the third is the list of the player's status effects.
            GameObject status = SceneWiring.Get<TransformViewAdapter>(ui, "_statusLabelsContainer").Transform.gameObject;
            Set(ui, "_watchModes", new[] { SceneWiring.Create("Page0", ui.transform), SceneWiring.Create("Page1", ui.transform), status }
                .Select(page => { var mode = new GameObjectViewAdapter(); Set(mode, "_gameObject", page); return mode; }).ToArray());
            AssetBundle.Register(SceneWiring.Get<WatchLoader>(p, "_watchLoader").BUNDLE_NAME, ui.gameObject, watch);
            // No ladder or ledge is being climbed in the prefab (nor is one in it).
            Object.DestroyImmediate(p.Movement.activeLadder.gameObject, true);
            Object.DestroyImmediate(p.Movement.activeLedge.gameObject, true);
            p.Movement.activeLadder = null;
            p.Movement.activeLedge = null;
            Skills(p.PlayerSkills);
            // The player's effect of the scene: the sunburn (its exposure is the watch's sleep bar).
            var sunburn = player.AddComponent<Sunburn>();
            Set(sunburn, "_player", p);
            Set(p.Statistics, "_scenePlayerEffects", new ScenePlayerEffect[] { sunburn });
            // Held on an unlit campfire, kindling offers the hold of E that lights it (its sticks' proxy in the hands, rubbed left and right).
            var light = SceneWiring.Get<SceneGameAction>(p.Lighter, "_action");
            Set(light, "_playerActionRequiredDescription", "PLAYER_ACTION_HOLD");
            Set(light, "_elementRequiredId", 9);
            Set(light, "_resultingActionDescription", "ITEM_INTERACTION_DESCRIPTION_LIGHT");
            Set(light, "_action", SceneWiring.Calls(new GameActionEvent(), (p.Lighter, nameof(FireLighter.FireLighting_GameAction))));
            var kindling = new GameObject("KindlingProxy").AddComponent<Animation>();
            kindling.transform.SetParent(p.Holder.transform, false);
            kindling.gameObject.SetActive(false);
            foreach (string clip in new[] { "STICK_LIGHT_LEFT", "STICK_LIGHT_RIGHT" }) kindling.AddClip(new AnimationClip { name = clip }, clip);
            Set(p.Holder.Proxies, "_proxies", new List<EventItemProxies.Proxy> { new EventItemProxies.Proxy { Type = new CraftingType(AttributeType.None, InteractiveType.TOOLS_KINDLING), Item = kindling.gameObject } });
            // The character's animations that charge a cast of the fishing rod (blank) and the spear's aim (held on the secondary
            // button until it is charged, 0.5 s at the zoom's double speed).
            var charge = new AnimationClip { name = "SPEAR_SECONDARY" };
            charge.SetCurve("", typeof(Transform), "localPosition.z", AnimationCurve.Linear(0, 0, 1, 1));
            Set(p.Character.Animater, "_animations", new[] { new Animater.AnimationEntry { Type = AnimationType.FISHINGROD_SECONDARY_IDLE, Clip = new AnimationClip { name = "FISHINGROD_SECONDARY_IDLE" } },
                new Animater.AnimationEntry { Type = AnimationType.SPEAR_SECONDARY, Clip = charge } });
            // The building ghost's collider for craftables that fit a box to their size.
            Ghost ghost = SceneWiring.Get<Ghost>(p.Crafter, "_ghost");
            var universal = new GameObject("Universal");
            universal.transform.SetParent(ghost.transform, false);
            var ghostCollider = universal.AddComponent<GhostCollider>();
            Set(ghostCollider, "_type", GhostCollider.ColliderType.Universal);
            Set(ghostCollider, "_colliders", new Collider[] { universal.AddComponent<BoxCollider>() });
            Set(ghostCollider, "_collisionModifiers", new GhostCollisionModifierBase[0]);
            Set(ghost, "_universalCollider", universal.GetComponent<BoxCollider>());
            // Each character rig aims its spine and neck (two bones) from its aim transform.
            foreach (var aim in player.GetComponentsInChildren<RootMotion.FinalIK.AimIK>(true))
            {
                aim.solver.transform = aim.transform;
                aim.solver.bones = new[] { new RootMotion.FinalIK.IKSolver.Bone(), new RootMotion.FinalIK.IKSolver.Bone() };
            }
            PrefabDatabase.Instance.Prefabs[BoltPrefabs.Player.Value] = player;
            Resources.Register("Prefabs/Player/Player", player);

            // The camera rig's root follows the player's head (CameraMovement) and turns with the look (MouseLook): the player walks the way it faces.
            GameObject camera = Prefab("PlayerCamera", typeof(BoltEntity), typeof(PlayerCamera), typeof(CameraMovement), typeof(MouseLook));
            // Under it the camera, in the rig's rotating part (the head's sway).
            var cameraRotation = new GameObject("CameraRotation").transform;
            cameraRotation.SetParent(camera.transform, false);
            camera.GetComponent<PlayerCamera>().Camera.transform.SetParent(cameraRotation, false);
            Set(camera.GetComponent<CameraMovement>(), "_cameraRotation", cameraRotation);
            // The camera's post effects: the blur that the menus fade in (MainMenuEffectsController, over a profile with blur settings).
            Camera lens = camera.GetComponent<PlayerCamera>().Camera;
            var profile = ScriptableObject.CreateInstance<UnityEngine.Rendering.PostProcessing.PostProcessProfile>();
            profile.settings.Add(ScriptableObject.CreateInstance<Prinelix.PostEffects.BlurSettings>());
            Set(lens.GetComponent<Prinelix.PostEffects.PrinelixPfxLayer>() ?? lens.gameObject.AddComponent<Prinelix.PostEffects.PrinelixPfxLayer>(), "_profile", profile);
            Set(lens.gameObject.AddComponent<Prinelix.PostEffects.MainMenuEffectsController>(), "_camera", lens);
            PrefabDatabase.Instance.Prefabs[BoltPrefabs.PlayerCamera.Value] = camera;
            Resources.Register("Prefabs/Player/PlayerCamera", camera);

            Resources.Register("Prefabs/Player/PlayerUI", PlayerUI());
            // The speech bubble the owner puts on its canvas (SetSpeechUI), shown by its canvas group.
            GameObject speech = Prefab("PlayerSpeechView", typeof(PlayerSpeechViewAdapter));
            Set(p, "PlayerSpeechControllerView", new UiThing { Controller = player.GetComponentInChildren<PlayerSpeech>(true), ViewPrefab = speech.GetComponent<PlayerSpeechViewAdapter>() });

            // What a knocked-out player leaves in the world.
            PrefabDatabase.Instance.Prefabs[BoltPrefabs.Player_Ragdoll_Male.Value] = Prefab("Player_Ragdoll_Male", typeof(BoltEntity), typeof(InteractiveObject_PLAYER_RAGDOLL));
            PrefabDatabase.Instance.Prefabs[BoltPrefabs.Player_Ragdoll_Female.Value] = Prefab("Player_Ragdoll_Female", typeof(BoltEntity), typeof(InteractiveObject_PLAYER_RAGDOLL));
        }

        /// <summary>The HUD's controllers on the player's canvas, in PlayerUI's list (their views in place under them).</summary>
        static readonly Type[] Hud = { typeof(HudPresenter), typeof(StaminaHUDPresenter), typeof(DayNotificationsPresenter), typeof(GeneralNotificationsPresenter),
            typeof(SkillNotificationsPresenter), typeof(ChecklistNotificationsPresenter), typeof(Prinelix.UI.Crafting.CrafterMenuPresenter), typeof(FireEnergyHUDPresenter) };

        /// <summary>The player's screen: on its canvas the storage menu with the inventory menu (each refers to the other), the
        /// HUD, the crafting menu and the hotkey bar (the keyboard's row of ten keys); PlayerUI's list holds the controllers.</summary>
        static GameObject PlayerUI()
        {
            GameObject prefab = Prefab("PlayerUI", typeof(PlayerUI));
            var ui = prefab.GetComponent<PlayerUI>();
            var things = SceneWiring.Get<List<UiThing>>(ui, "_controllerViews");
            var inventory = SceneWiring.Get<InventoryMenuPresenter>(ui.StoragePresenter, "_inventoryMenuPresenter");
            things.Add(new UiThing { Controller = SceneWiring.Get<InventoryRadialMenuPresenter>(inventory, "_radialPresenter") });
            // The inventory's and the storage's radial menus: the mouse moves their selector up to half way to the elements (which
            // it selects from 70 % of that on), and their elements play their highlight on an Animator.
            foreach (var radial in new RadialMenuPresenterBase<InventoryData, InventoryRadialMenuElement, InventoryRadialMenuViewAdapterBase>[] {
                SceneWiring.Get<InventoryRadialMenuPresenter>(inventory, "_radialPresenter"), SceneWiring.Get<StorageRadialMenuPresenter>(ui.StoragePresenter, "_radialPresenter") })
            {
                Set(radial, "_selectorRadius", 120f);
                foreach (var element in new[] { radial.View.ElementPrefab, radial.View.EmptyHandElementPrefab, radial.View.StorageElementPrefab })
                    foreach (var selectable in element.GetComponentsInChildren<SelectableBase>(true)) SceneWiring.Add<Animator>(selectable.gameObject);
            }
            foreach (Type t in Hud) things.Add(new UiThing { Controller = (ControllerBase)SceneWiring.Create(t.Name, ui.Canvas.transform, t).GetComponent(t) });
            // The crafting menu's labels and buttons lie on its panel, which its Hide turns off.
            var crafter = prefab.GetComponentInChildren<Prinelix.UI.Crafting.TMPCrafterMenuViewAdapter>(true);
            Transform panel = SceneWiring.Get<GameObject>(crafter, "_crafterPanel").transform;
            foreach (Transform part in new List<Transform>(crafter.transform.Cast<Transform>())) if (part != panel) part.SetParent(panel, false);
            // The fire energy bar stands in its panel, which shows while a fire is being lit.
            var fire = prefab.GetComponentInChildren<TMPFireEnergyHudViewAdapter>(true);
            SceneWiring.Get<TMPSliderViewAdapter>(fire, "_fireEnergySlider").transform.SetParent(((GameObjectViewAdapter)fire.Panel).Transform, false);
            fire.Panel.Active = false;
            var layout = ScriptableObject.CreateInstance<KeyboardHotkeyLayout>();
            Set(layout, "_elements", 10);
            Set(SceneWiring.Create("HotkeyView", ui.Canvas.transform, typeof(UHotkeyView)).GetComponent<UHotkeyView>(), "_layout", layout);
            return prefab;
        }

        /// <summary>The skill assets of the player prefab: one threshold table per difficulty (levels 1-7 at 100 experience
        /// apiece), and the rewards and multipliers that the assets' own defaults give.</summary>
        static void Skills(PlayerSkills skills)
        {
            var thresholds = ScriptableObject.CreateInstance<SkillsLevelThresholdsAsset>();
            Type table = typeof(SkillsLevelThresholdsAsset).GetNestedType("LevelThresholds", BindingFlags.NonPublic);
            Array tables = Array.CreateInstance(table, Enum.GetValues(typeof(EGameDifficultyMode)).Length);
            float[] levels = { 100, 200, 300, 400, 500, 600, 700 };
            for (int i = 0; i < tables.Length; i++)
            {
                object t = Activator.CreateInstance(table, true);
                table.GetField("Difficulty").SetValue(t, (EGameDifficultyMode)i);
                foreach (string skill in new[] { "Hunting", "Cooking", "Harvesting", "Physical", "Craftsmanship" })
                    table.GetField(skill + "LevelThresholds").SetValue(t, levels);
                tables.SetValue(t, i);
            }
            Set(thresholds, "_thresholds", tables);
            Set(skills, "_levelThresholds", thresholds);

            var rewards = ScriptableObject.CreateInstance<SkillsExpRewardsAsset>();
            Set(rewards, "_expRewards", Activator.CreateInstance(typeof(SkillsExpRewardsAsset).GetField("_expRewards", Private).FieldType));
            // Each source gives 1 point, but a small kill (a boar) a level.
            Set(rewards, "_rewardsDictionary", new Dictionary<PlayerSkills.ExpSource, float> { [PlayerSkills.ExpSource.SMALL_KILL] = 100 });
            Call(rewards, "OnValidate");
            Set(skills, "_expRewards", rewards);

            var multipliers = ScriptableObject.CreateInstance<SkillsEffectMultipliersAsset>();
            foreach (string skill in new[] { "_hunting", "_cooking", "_harvesting", "_physical", "_craftsmanship" }) Set(multipliers, skill, new float[0]);
            Call(multipliers, "OnValidate");
            Set(skills, "_effectMultipliers", multipliers);
        }

        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        static void Set(object target, string field, object value) => SceneWiring.Set(target, field, value);
        static void Call(object target, string method) => target.GetType().GetMethod(method, Private).Invoke(target, null);

        /// <summary>A prefab of these components on one object, its references set as the prefab file holds them.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            GameObject go = EngineLoop.CreatePrefab(name);
            foreach (Type t in components) go.AddComponent(t);
            // A reference to a part on the same object points at it.
            foreach (Component c in go.GetComponents<Component>())
                for (Type t = c.GetType(); t != null && t.Assembly == typeof(Player).Assembly; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Private | BindingFlags.DeclaredOnly))
                        if (f.GetCustomAttribute<SerializeField>() != null && (typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType.IsInterface) && f.GetValue(c) == null
                            && go.GetComponent(f.FieldType) is Component same && same != c)
                            f.SetValue(c, same);
            foreach (Component c in go.GetComponents<Component>()) SceneWiring.Wire(c, 0);
            // The engine keeps no field of interface type outside Odin's bases (the player's vehicle, a ragdoll's player):
            // what the wiring put there goes (the UI's views are left as the wiring makes them).
            if (go.GetComponent<PlayerUI>() != null) return go;
            foreach (Component c in go.GetComponentsInChildren<Component>(true))
                for (Type t = c.GetType(); !(c is Sirenix.OdinInspector.SerializedMonoBehaviour) && t != null && t.Assembly == typeof(Player).Assembly; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Private | BindingFlags.DeclaredOnly))
                        if (f.FieldType.IsInterface && f.GetValue(c) is Component wired && wired.transform.IsChildOf(go.transform) && wired.gameObject != go)
                        {
                            f.SetValue(c, null);
                            Object.DestroyImmediate(wired.gameObject, true);
                        }
            return go;
        }
    }
}

// Stand-in for Rewired: the input configuration (map categories, actions and the default keyboard and mouse maps) as plain tables.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// The configuration that the Rewired editor would hold. Action ids and map category ids are
    /// those of Prinelix.RewiredAction and Prinelix.RewiredMapCategory; the keys are this
    /// stand-in's choice.
    /// </summary>
    internal static class DefaultMaps
    {
        internal struct Category
        {
            public int Id; public string Name; public bool UserAssignable;
            public Category(int id, string name, bool userAssignable) { Id = id; Name = name; UserAssignable = userAssignable; }
        }

        internal struct Action
        {
            public int Id; public string Name; public string DescriptiveName; public string Category; public InputActionType Type;
            public Action(int id, string name, string descriptiveName, string category, InputActionType type)
            { Id = id; Name = name; DescriptiveName = descriptiveName; Category = category; Type = type; }
        }

        /// <summary>One binding: a key (keyboard maps) or a mouse element id (mouse maps), to the positive or negative side of an action.</summary>
        internal struct Binding
        {
            public int MapCategory; public int ActionId; public KeyCode Key; public int MouseElement; public Pole Pole;
            public Binding(int mapCategory, int actionId, KeyCode key, Pole pole = Pole.Positive)
            { MapCategory = mapCategory; ActionId = actionId; Key = key; MouseElement = -1; Pole = pole; }
            public Binding(int mapCategory, int actionId, int mouseElement, Pole pole = Pole.Positive)
            { MapCategory = mapCategory; ActionId = actionId; Key = KeyCode.None; MouseElement = mouseElement; Pole = pole; }
        }

        /// <summary>Map categories (RewiredMapCategory). Only category 0 is enabled at start.</summary>
        internal static readonly Category[] MapCategories =
        {
            new Category(0, "Default", true),
            new Category(1, "Inventory", false),
            new Category(3, "Watch", false),
            new Category(4, "Crafting Menu", true),
            new Category(6, "Quick Crafting", false),
            new Category(8, "Menu", false),
            new Category(9, "Intro", false),
            new Category(10, "Vehicle", true),
            new Category(11, "Map Editor", true),
            new Category(13, "Fire Lighting", true),
            new Category(14, "Dragging", false),
            new Category(15, "Placing", true),
            new Category(12, "Dev Console", false),
            new Category(16, "Dialogue", false),
        };

        /// <summary>Action categories (the categoryName of RewiredAction's fields).</summary>
        internal static readonly Category[] ActionCategories =
        {
            new Category(0, "Default", true),
            new Category(1, "Crafting Menu", true),
            new Category(2, "Placing", true),
            new Category(3, "Fire Lighting", true),
            new Category(4, "Vehicle", true),
            new Category(5, "Map Editor", true),
            new Category(6, "UI", false),
        };

        internal static readonly Action[] Actions =
        {
            new Action(1, "Move_Vertical", "Move Vertical Axis", "Default", InputActionType.Axis),
            new Action(0, "Move_Horizontal", "Move Horizontal Axis", "Default", InputActionType.Axis),
            new Action(3, "Look_Vertical", "Look Vertical Axis", "Default", InputActionType.Axis),
            new Action(2, "Look_Horizontal", "Look Horizontal Axis", "Default", InputActionType.Axis),
            new Action(4, "Jump", "Jump", "Default", InputActionType.Button),
            new Action(5, "Crouch", "Crouch", "Default", InputActionType.Button),
            new Action(6, "Sprint", "Sprint", "Default", InputActionType.Button),
            new Action(7, "Use_Item", "Use Item", "Default", InputActionType.Button),
            new Action(8, "Drag_Item", "Drag Item", "Default", InputActionType.Button),
            new Action(9, "Pickup_Item", "Pickup Item", "Default", InputActionType.Button),
            new Action(29, "Switch_Item", "Switch Item", "Default", InputActionType.Button),
            new Action(10, "Drop_Item", "Drop Item", "Default", InputActionType.Button),
            new Action(11, "Watch", "Watch", "Default", InputActionType.Button),
            new Action(34, "Watch_Cycle_Forward", "Watch Cycle Forward", "Default", InputActionType.Button),
            new Action(40, "Watch_Cycle_Backward", "Watch Cycle Backward", "Default", InputActionType.Button),
            new Action(15, "Torch", "Torch", "Default", InputActionType.Button),
            new Action(12, "Inventory_Menu", "Inventory Menu", "Default", InputActionType.Button),
            new Action(13, "Crafting_Menu", "Crafting Menu", "Default", InputActionType.Button),
            new Action(17, "Free_Hands", "Free Hands", "Default", InputActionType.Button),
            new Action(24, "Radial_Menu_Horizontal", "Radial Menu Horizontal Axis", "Default", InputActionType.Axis),
            new Action(25, "Radial_Menu_Vertical", "Radial Menu Vertical Axis", "Default", InputActionType.Axis),
            new Action(63, "Radial_Menu_Navigation", "Radial Menu Navigation Axis", "Default", InputActionType.Axis),
            new Action(67, "Hotkey_1", "Hotkey_1", "Default", InputActionType.Button),
            new Action(69, "Hotkey_2", "Hotkey_2", "Default", InputActionType.Button),
            new Action(70, "Hotkey_3", "Hotkey_3", "Default", InputActionType.Button),
            new Action(71, "Hotkey_4", "Hotkey_4", "Default", InputActionType.Button),
            new Action(72, "Hotkey_5", "Hotkey_5", "Default", InputActionType.Button),
            new Action(73, "Hotkey_6", "Hotkey_6", "Default", InputActionType.Button),
            new Action(74, "Hotkey_7", "Hotkey_7", "Default", InputActionType.Button),
            new Action(75, "Hotkey_8", "Hotkey_8", "Default", InputActionType.Button),
            new Action(76, "Hotkey_9", "Hotkey_9", "Default", InputActionType.Button),
            new Action(77, "Hotkey_0", "Hotkey_0", "Default", InputActionType.Button),
            new Action(78, "Crafting_Menu_Pin", "Crafting Menu Pin", "Crafting Menu", InputActionType.Button),
            new Action(35, "Crafting_Navigate_Left", "Crafting Navigate Left", "Crafting Menu", InputActionType.Button),
            new Action(36, "Crafting_Navigate_Right", "Crafting Navigate Right", "Crafting Menu", InputActionType.Button),
            new Action(16, "Rotate_Object", "Rotate Object Axis", "Placing", InputActionType.Axis),
            new Action(81, "Placing_Confirm", "Confirm Placement", "Placing", InputActionType.Button),
            new Action(82, "Placing_Cancel", "Cancel Placement", "Placing", InputActionType.Button),
            new Action(79, "Fire_Lighting_Action_1", "Fire Lighting Action 1", "Fire Lighting", InputActionType.Button),
            new Action(80, "Fire_Lighting_Action_2", "Fire Lighting Action 2", "Fire Lighting", InputActionType.Button),
            new Action(57, "Vehicle_Ascend", "Vehicle Ascend", "Vehicle", InputActionType.Button),
            new Action(58, "Vehicle_Descend", "Vehicle Descend", "Vehicle", InputActionType.Button),
            new Action(64, "Vehicle_Sail", "Vehicle Sail Axis", "Vehicle", InputActionType.Axis),
            new Action(43, "Editor_Move_X", "Editor Move X Axis", "Map Editor", InputActionType.Axis),
            new Action(45, "Editor_Move_Y", "Editor Move Y Axis", "Map Editor", InputActionType.Axis),
            new Action(62, "Editor_Move_Z", "Editor Move Z Axis", "Map Editor", InputActionType.Axis),
            new Action(48, "Editor_Delete", "Editor Delete", "Map Editor", InputActionType.Button),
            new Action(49, "Editor_Clone", "Editor Clone", "Map Editor", InputActionType.Button),
            new Action(50, "Editor_Rotate", "Editor Rotate", "Map Editor", InputActionType.Button),
            new Action(51, "Editor_Position", "Editor Position", "Map Editor", InputActionType.Button),
            new Action(52, "Editor_Sprint", "Editor Sprint", "Map Editor", InputActionType.Button),
            new Action(53, "Editor_Focus", "Editor Focus", "Map Editor", InputActionType.Button),
            new Action(30, "UI_Confirm", "UI Confirm", "UI", InputActionType.Button),
            new Action(31, "UI_Cancel", "UI Cancel", "UI", InputActionType.Button),
            new Action(41, "UI_Delete", "UI Delete", "UI", InputActionType.Button),
            new Action(39, "UI_Escape", "UI Escape", "UI", InputActionType.Button),
            new Action(32, "UI_Horizontal", "UI Horizontal Axis", "UI", InputActionType.Axis),
            new Action(33, "UI_Vertical", "UI Vertical Axis", "UI", InputActionType.Axis),
            new Action(66, "UI_Secondary", "UI Secondary Button", "UI", InputActionType.Button),
            // Ids the game names outside RewiredAction (Gui.Events.Actions.Hotkey2, UI.MapActions.UI_Tab).
            new Action(68, "Hotkey_2b", "Hotkey_2b", "Default", InputActionType.Button),
            new Action(37, "UI_Tab", "UI Tab", "UI", InputActionType.Button),
        };

        /// <summary>The default keyboard map of each category: map category, action, key, side.</summary>
        internal static readonly Binding[] Keyboard =
        {
            // Default (0)
            new Binding(0, 1, KeyCode.W), new Binding(0, 1, KeyCode.S, Pole.Negative),
            new Binding(0, 0, KeyCode.D), new Binding(0, 0, KeyCode.A, Pole.Negative),
            new Binding(0, 4, KeyCode.Space),
            new Binding(0, 5, KeyCode.LeftControl),
            new Binding(0, 6, KeyCode.LeftShift),
            new Binding(0, 9, KeyCode.E),
            new Binding(0, 29, KeyCode.X),
            new Binding(0, 10, KeyCode.G),
            new Binding(0, 11, KeyCode.T),
            new Binding(0, 34, KeyCode.Period),
            new Binding(0, 40, KeyCode.Comma),
            new Binding(0, 15, KeyCode.F),
            new Binding(0, 12, KeyCode.I),
            new Binding(0, 13, KeyCode.C),
            new Binding(0, 17, KeyCode.H),
            new Binding(0, 67, KeyCode.Alpha1), new Binding(0, 69, KeyCode.Alpha2), new Binding(0, 70, KeyCode.Alpha3),
            new Binding(0, 71, KeyCode.Alpha4), new Binding(0, 72, KeyCode.Alpha5), new Binding(0, 73, KeyCode.Alpha6),
            new Binding(0, 74, KeyCode.Alpha7), new Binding(0, 75, KeyCode.Alpha8), new Binding(0, 76, KeyCode.Alpha9),
            new Binding(0, 77, KeyCode.Alpha0),
            new Binding(0, 68, KeyCode.Minus),
            new Binding(0, 39, KeyCode.Escape),
            // Inventory (1): radial menus
            new Binding(1, 12, KeyCode.I),
            new Binding(1, 39, KeyCode.Escape),
            new Binding(1, 30, KeyCode.Return),
            new Binding(1, 31, KeyCode.Backspace),
            // Watch (3)
            new Binding(3, 11, KeyCode.T),
            new Binding(3, 34, KeyCode.Period),
            new Binding(3, 40, KeyCode.Comma),
            new Binding(3, 39, KeyCode.Escape),
            // Quick Crafting (6): the crafting menu
            new Binding(6, 13, KeyCode.C),
            new Binding(6, 35, KeyCode.Q),
            new Binding(6, 36, KeyCode.E),
            new Binding(6, 78, KeyCode.P),
            new Binding(6, 39, KeyCode.Escape),
            // Intro (9)
            new Binding(9, 1, KeyCode.W), new Binding(9, 1, KeyCode.S, Pole.Negative),
            new Binding(9, 0, KeyCode.D), new Binding(9, 0, KeyCode.A, Pole.Negative),
            new Binding(9, 39, KeyCode.Escape),
            // Dev Console (12)
            new Binding(12, 39, KeyCode.Escape),
            // Dragging (14)
            new Binding(14, 39, KeyCode.Escape),
            // Crafting Menu (4)
            new Binding(4, 78, KeyCode.P),
            new Binding(4, 35, KeyCode.Q),
            new Binding(4, 36, KeyCode.E),
            new Binding(4, 31, KeyCode.Escape),
            // Placing (15)
            new Binding(15, 16, KeyCode.E), new Binding(15, 16, KeyCode.Q, Pole.Negative),
            new Binding(15, 81, KeyCode.Return),
            new Binding(15, 82, KeyCode.Backspace),
            // Fire Lighting (13)
            new Binding(13, 79, KeyCode.Q),
            new Binding(13, 80, KeyCode.E),
            // Vehicle (10)
            new Binding(10, 57, KeyCode.Space),
            new Binding(10, 58, KeyCode.LeftControl),
            new Binding(10, 9, KeyCode.E),
            new Binding(10, 64, KeyCode.R), new Binding(10, 64, KeyCode.F, Pole.Negative),
            new Binding(10, 1, KeyCode.W), new Binding(10, 1, KeyCode.S, Pole.Negative),
            new Binding(10, 0, KeyCode.D), new Binding(10, 0, KeyCode.A, Pole.Negative),
            // Map Editor (11)
            new Binding(11, 43, KeyCode.D), new Binding(11, 43, KeyCode.A, Pole.Negative),
            new Binding(11, 45, KeyCode.E), new Binding(11, 45, KeyCode.Q, Pole.Negative),
            new Binding(11, 62, KeyCode.W), new Binding(11, 62, KeyCode.S, Pole.Negative),
            new Binding(11, 48, KeyCode.Delete),
            new Binding(11, 49, KeyCode.C),
            new Binding(11, 50, KeyCode.R),
            new Binding(11, 51, KeyCode.T),
            new Binding(11, 52, KeyCode.LeftShift),
            new Binding(11, 53, KeyCode.F),
            new Binding(11, 39, KeyCode.Escape), // the editor's menu (MapEditorMenuPresenter), read while only this map is on
            // Menu (8)
            new Binding(8, 30, KeyCode.Return),
            new Binding(8, 31, KeyCode.Backspace),
            new Binding(8, 41, KeyCode.Delete),
            new Binding(8, 39, KeyCode.Escape),
            new Binding(8, 32, KeyCode.RightArrow), new Binding(8, 32, KeyCode.LeftArrow, Pole.Negative),
            new Binding(8, 33, KeyCode.UpArrow), new Binding(8, 33, KeyCode.DownArrow, Pole.Negative),
            new Binding(8, 66, KeyCode.Space),
            new Binding(8, 37, KeyCode.Tab),
            // Dialogue (16)
            new Binding(16, 30, KeyCode.Return),
            new Binding(16, 31, KeyCode.Backspace),
            new Binding(16, 39, KeyCode.Escape),
            new Binding(16, 32, KeyCode.RightArrow), new Binding(16, 32, KeyCode.LeftArrow, Pole.Negative),
            new Binding(16, 33, KeyCode.UpArrow), new Binding(16, 33, KeyCode.DownArrow, Pole.Negative),
        };

        /// <summary>
        /// The default mouse map of each category. Mouse elements: 0 horizontal axis, 1 vertical
        /// axis, 2 wheel, 3 left button, 4 right button, 5 middle button.
        /// </summary>
        internal static readonly Binding[] Mouse =
        {
            new Binding(0, 2, 0), new Binding(0, 3, 1),
            new Binding(0, 7, 3),
            new Binding(0, 8, 4),
            new Binding(0, 24, 0), new Binding(0, 25, 1),
            new Binding(0, 63, 2),
            new Binding(1, 24, 0), new Binding(1, 25, 1),
            new Binding(1, 63, 2),
            new Binding(1, 30, 3),
            new Binding(1, 31, 4),
            new Binding(14, 7, 3),
            new Binding(14, 8, 4),
            new Binding(15, 2, 0),
            new Binding(15, 16, 2),
            new Binding(15, 81, 3),
            new Binding(15, 82, 4),
            new Binding(13, 79, 3),
            new Binding(13, 80, 4),
            new Binding(11, 50, 5),
            new Binding(8, 30, 3),
        };
            internal static bool EnabledAtStart(int mapCategoryId) => mapCategoryId == 0;

        /// <summary>The default maps of a controller: one per map category (keyboard and mouse), empty for other controllers.</summary>
        internal static List<ControllerMap> Create(Player player, Controller controller)
        {
            List<ControllerMap> maps = new List<ControllerMap>();
            if (controller.type != ControllerType.Keyboard && controller.type != ControllerType.Mouse)
                return maps;
            Binding[] bindings = controller.type == ControllerType.Keyboard ? Keyboard : Mouse;
            foreach (Category category in MapCategories)
            {
                ControllerMap map = ControllerMap.Create(player, controller, category.Id, 0);
                map.enabled = EnabledAtStart(category.Id);
                foreach (Binding binding in bindings)
                {
                    if (binding.MapCategory != category.Id)
                        continue;
                    ControllerElementType elementType = controller.type == ControllerType.Mouse && binding.MouseElement < 3 ? ControllerElementType.Axis : ControllerElementType.Button;
                    int elementId = controller.type == ControllerType.Keyboard ? (int)binding.Key : binding.MouseElement;
                    map.CreateElementMap(new ElementAssignment(controller.type, elementType, elementId, AxisRange.Full, binding.Key, ModifierKeyFlags.None, binding.ActionId, binding.Pole, false), out _);
                }
                maps.Add(map);
            }
            return maps;
        }
    }
}

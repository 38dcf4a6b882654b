/*
 * Extension helpers around Rewired players. On first use, a static cache is built that holds each
 * player's wanted state per map category, with only category 0 on. SetAndCacheMapsEnabled writes
 * that cache and applies it. DisableMaps switches every map off and flags the player, leaving the
 * cache intact. RestoreMapsEnabled reapplies the cached states and clears the flag, and
 * RefreshMapsEnabled does so only when the player is not flagged. The class also keeps a
 * canvas-to-player registry for UI lookups, and has helpers for axes, bound element names and
 * element map edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Prinelix;
using Prinelix.UI;
using Prinelix.Utilities;
using Renmelia;
using Rewired;
using Player = Rewired.Player;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

public static partial class RewiredUtilities
{
	/// <summary>
	/// Its finalizer calls Unload, clearing _initialized when this instance is collected.
	/// </summary>
	private static readonly RewiredUtilitiesFinalizer _finalizer = new RewiredUtilitiesFinalizer();
	
	public static IList<Player> Players => ReInput.players.Players;
	/// <summary>
	/// A player counts as connected with a keyboard or at least one joystick; mouse-only players
	/// are left out. The query is lazy and re-evaluated on each enumeration.
	/// </summary>
	public static IEnumerable<Player> ConnectedPlayers => ReInput.players.Players.Where(p => p.controllers.hasKeyboard || p.controllers.joystickCount > 0);
	public static IEnumerable<Player> GetOtherPlayers(this Player player)
	{
		// Compares ids, so the given player itself is excluded.
		return ReInput.players.Players.Where(p => p.id != player.id);
	}

	/// <summary>
	/// Indexed by player id; any id at or above the AllPlayers count at build time throws.
	/// </summary>
	private static PlayerInputData[] _playerInputData;
	/// <summary>
	/// One player id per canvas; RegisterCanvasForPlayer keeps the first registration.
	/// </summary>
	private static readonly Dictionary<Canvas, int> _playerCanvases = new Dictionary<Canvas, int>();
	private static bool _initialized;
	
	/// <summary>
	/// The cache is sized from ReInput.players when the class is first touched, so Rewired must be
	/// ready by then.
	/// </summary>
	static RewiredUtilities()
	{
		if (_initialized)
			return;
		
		CacheDefaultMapStates();
		_initialized = true;
	}

	private sealed class RewiredUtilitiesFinalizer
	{
		~RewiredUtilitiesFinalizer()
		{
			RewiredUtilities.Unload();
		}
	}
	
	private static void Unload()
	{
		_initialized = false;
	}

	private class PlayerInputData
	{
		public bool Disabled;
		public Dictionary<int, bool> MapCategoryStates = new Dictionary<int, bool>();
	}

	/// <summary>
	/// Only category id 0 starts enabled: categories 0, 1, 2 give true, false, false. A repeated
	/// category id would make Add throw.
	/// </summary>
	private static void CacheDefaultMapStates()
	{
		_playerInputData = new PlayerInputData[ReInput.players.AllPlayers.Count];
		
		for (int i = 0; i < _playerInputData.Length; i++)
		{
			_playerInputData[i] = new PlayerInputData();
			
			foreach (InputMapCategory cat in ReInput.mapping.MapCategories)
			{
				var state = cat.id == 0;
				_playerInputData[i].MapCategoryStates.Add(cat.id, state);
			}
		}
	}

	public static bool AnyKey()
	{
		// Checks every player, connected or not.
		return ReInput.players.AllPlayers.Any(player => player.GetAnyButtonDown());
	}
	
	public static bool HasJoystick(this Player input)
	{
		return input.controllers.joystickCount > 0;
	}

	public static bool HasJoysticks()
	{
		return ReInput.controllers.GetControllerCount(ControllerType.Joystick) > 0;
	}

	/// <summary>
	/// Absolute axes such as sticks are scaled by delta time times 80, so full deflection 1 at a
	/// delta of about 0.0167 becomes about 1.33. Relative axes are returned unchanged. Any delta
	/// type other than Regular or Smoothed uses unscaled time.
	/// </summary>
	public static float GetAxisRelative(this Player input, int actionId, EDeltaTimeType dtType)
	{
		var axis = input.GetAxis(actionId);
		
		if (input.GetAxisCoordinateMode(actionId) == AxisCoordinateMode.Absolute)
		{
			float time;
			
			switch (dtType)
			{
				case EDeltaTimeType.Regular:
					time = Time.deltaTime;
					break;
				case EDeltaTimeType.Smoothed:
					time = Time.smoothDeltaTime;
					break;
				default:
					time = Time.unscaledDeltaTime;
					break;
			}

			axis *= time * 80f;
		}

		return axis;
	}

	public static void SetAndCacheMapsEnabled(this IEnumerable<Player> inputs, bool state, int mapCategoryId)
	{
		// Category 16 never becomes the current id, and disabling never changes it.
		if (state && mapCategoryId != 16)
			_currentMapId = mapCategoryId;
		
		foreach (var input in inputs)
		{
			SetAndCacheMapsEnabled(input, state, mapCategoryId);
		}
	}

	/// <summary>
	/// Shared by all players: the last non-16 category that was enabled.
	/// </summary>
	private static int _currentMapId;
	
	public static void SetAndCacheMapsEnabled(this Player input, bool enabled, int mapCategoryId)
	{
		if (enabled && mapCategoryId != 16)
			_currentMapId = mapCategoryId;
		
		// The cache is written before Rewired is told, and the indexer adds a missing category
		// instead of throwing.
		_playerInputData[input.id].MapCategoryStates[mapCategoryId] = enabled;
		input.controllers.maps.SetMapsEnabled(enabled, mapCategoryId);
	}

	public static int GetCurrentMapId(this Player input)
	{
		// Ignores input and returns the shared id.
		return _currentMapId;
	}

	public static void SetCursorEnabled(this Player input, bool enabled)
	{
		// In local coop, a player with a joystick leaves the cursor as it is.
		if (input.HasJoystick() && Game.Mode.IsLocalCoop())
			return;

		CursorUtils.LockState = enabled ? CursorLockMode.Confined : CursorLockMode.Locked;
		CursorUtils.Visible = enabled;
	}

	public static void DisableMaps(this Player input)
	{
		// The cached states are left untouched so RestoreMapsEnabled can bring them back.
		_playerInputData[input.id].Disabled = true;

		foreach (var map in input.controllers.maps.GetAllMaps())
		{
			// Every map is turned off, whatever its controller type or category.
			input.controllers.maps.SetMapsEnabled(false, map.controllerType, map.categoryId);
		}
	}
	
	public static void DisableMaps(this IEnumerable<Player> inputs)
	{
		foreach (var input in inputs)
		{
			DisableMaps(input);
		}
	}

	public static void RestoreMapsEnabled(this Player input, ControllerType controllerType)
	{
		_playerInputData[input.id].Disabled = false;
		
		foreach (var map in input.controllers.maps.GetAllMaps(controllerType))
		{
			// Reads the cached wanted state; a category missing from the cache throws.
			var state = IsMapEnabled(input.id, map.categoryId);
			input.controllers.maps.SetMapsEnabled(state, map.controllerType, map.categoryId);
		}
	}
	
	public static void RestoreMapsEnabled(this Player input)
	{
		if (input.controllers.hasMouse)
			RestoreMapsEnabled(input, ControllerType.Mouse);
					
		if (input.controllers.hasKeyboard)
			RestoreMapsEnabled(input, ControllerType.Keyboard);
					
		// Joystick maps are always restored, while mouse and keyboard maps are restored only when
		// the player has those devices.
		RestoreMapsEnabled(input, ControllerType.Joystick);
	}

	public static void RestoreMapsEnabled(this IEnumerable<Player> inputs)
	{
		foreach (var input in inputs)
		{
			RestoreMapsEnabled(input);
		}
	}

	public static void RefreshMapsEnabled(this Player input, ControllerType controllerType)
	{
		// While the player is flagged by DisableMaps, a refresh for one controller type does not
		// turn maps back on.
		if (_playerInputData[input.id].Disabled)
			return;

		RestoreMapsEnabled(input, controllerType);
	}

	/// <summary>
	/// Returns the cached wanted state, not what Rewired currently has enabled.
	/// </summary>
	public static bool IsMapEnabled(int playerId, int mapCategoryId)
	{
		return _playerInputData[playerId].MapCategoryStates[mapCategoryId];
	}
	
	public static bool isMapEnabled(this Player player, int mapCategoryId)
	{
		return _playerInputData[player.id].MapCategoryStates[mapCategoryId];
	}

	public static bool IsActionEnabled(int playerId, int actionId)
	{
		var player = ReInput.players.GetPlayer(playerId);
		// True when any of the player's controllers has an enabled map binding the action; the
		// true argument skips disabled maps.
		return player.controllers.Controllers.Any_NonAlloc((controller, id) => player.controllers.maps.GetFirstElementMapWithAction(controller, id, true) != null, actionId);
	}

	/// <summary>
	/// Linear scan matching Input by reference; returns null when no registered player uses this
	/// input.
	/// </summary>
	public static IPlayer GetPlayerFromInput(Player input)
	{
		for (int i = 0; i < PlayerRegistry.AllPlayers.Count; i++)
		{
			var player = PlayerRegistry.AllPlayers[i];
			if (player.Input == input)
				return player;
		}

		return null;
	}

	public static void RegisterCanvasForPlayer(Canvas canvas, int playerId)
	{
		if (_playerCanvases.TryGetValue(canvas, out var value))
		{
			// A duplicate registration logs an error and keeps the earlier player.
			Debug.LogError("RewiredUtilities::RegisterCanvasForPlayer: Canvas already registered to player: " + value, canvas.gameObject);
			return;
		}
		
		_playerCanvases.Add(canvas, playerId);
	}

	public static void UnregisterCanvasForPlayer(Canvas canvas, int playerId)
	{
		// Removes the entry only when it belongs to the given player; a mismatched id leaves it in
		// place.
		if (_playerCanvases.TryGetValue(canvas, out var value) && value == playerId)
		{
			_playerCanvases.Remove(canvas);
		}
	}

	public static Player GetPlayerFromCanvas(Canvas canvas)
	{
		if (_playerCanvases.TryGetValue(canvas, out var playerId))
		{
			return ReInput.players.GetPlayer(playerId);
		}

		// Unregistered canvases fall back to player 0.
		return ReInput.players.GetPlayer(0);
	}
	
	public static UserInterface GetUserInterfaceFromInput(Player input)
	{
		var player = GetPlayerFromInput(input);
		// A missing or destroyed player falls back to the persistent user interface.
		if (!BravaNia.IsNullOrDestroyed(player))
			return player.PlayerUI.UserInterface;
		
		return PersistentUserInterfaceProvider.Instance.GetUserInterface();
	}

	public static void SetUserInterfaceFromInput(IEnumerable<Selectable> selectables, Player input)
	{
		// Null selectables or input do nothing; otherwise every selectable gets the same
		// interface.
		if (selectables == null || input == null) return;
		
		var ui = GetUserInterfaceFromInput(input);
		foreach (var selectable in selectables)
		{
			selectable.SetUserInterface(ui);
		}
	}
	
	public static string GetActionElementName(Player player, int actionId)
	{
		if (player == null) return String.Empty;
		
		// Always favor the JOYSTICK element if there's one available
		var actionElementMap = player.controllers.maps.GetFirstElementMapWithAction(player.controllers.joystickCount > 0 ? ControllerType.Joystick : ControllerType.Keyboard, actionId, false);
		// With no joystick or keyboard binding, the mouse is tried next.
		if (actionElementMap == null)
			actionElementMap = player.controllers.maps.GetFirstElementMapWithAction(ControllerType.Mouse, actionId, false);

		// Null when no binding is found, unlike the null-player case, which returns an empty
		// string.
		return actionElementMap?.elementIdentifierName;
	}

	public static string GetActionElementName(int playerId, int actionId)
	{
		var inputPlayer = ReInput.players.GetPlayer(playerId);
		return GetActionElementName(inputPlayer, actionId);
	}

	/// <summary>
	/// Each replacement binds the new element, reusing the existing element map's id. Returns false when the
	/// map does not bind the action, or when every replacement failed.
	/// </summary>
	public static bool ReplaceElementForAction(this ControllerMap map, int newElementId, int actionId)
	{
		var actionElementMaps = map.GetElementMapsWithAction(actionId);
		if (actionElementMaps.Length == 0)
			return false;
		
		var replacements = 0;
		
		foreach (var actionElementMap in actionElementMaps)
		{
			// Copies the old map's axis range, modifiers, pole, invert flag and action; only the
			// element changes and the key code is cleared.
			var assignment = new ElementAssignment(actionElementMap.controllerMap.controllerType, actionElementMap.elementType, newElementId, actionElementMap.axisRange, KeyCode.None, actionElementMap.modifierKeyFlags, actionElementMap.actionId, actionElementMap.axisContribution, actionElementMap.invert, actionElementMap.id);

			// The old name is captured before the replacement so the error log can show it.
			var prevName = actionElementMap.elementIdentifierName;
			if (!map.ReplaceElementMap(assignment, out var result))
			{
				Debug.LogError("Failed to remap action [" + ReInput.mapping.GetAction(actionId).descriptiveName + "] from [" + prevName + "] to [" + result.elementIdentifierName + "]");
			}
			else
			{
				replacements++;
			}
		}

		// Two matching maps with one failure give 1 replacement, so the result is true.
		return replacements > 0;
	}

	public static void CreateActionElementMap(this ControllerMap map, int newElementId, int actionId)
	{
		var element = map.controller.GetElementById(newElementId);
		// New binding: positive axis range and pole, no modifiers, not inverted. Failure is only
		// logged, never returned.
		var assignment = new ElementAssignment(map.controllerType, element.type, element.id, AxisRange.Positive, KeyCode.None, ModifierKeyFlags.None, actionId, Pole.Positive, false);
		if (!map.CreateElementMap(assignment, out var result))
		{
			Debug.LogError("Failed to create new element map for action " + ReInput.mapping.GetAction(actionId).descriptiveName);
			return;
		}
	}

	public static void CreateActionElementMap(this Player input, ControllerType controllerType, int controllerId, int actionId, int newElementId, int mapCategoryId)
	{
		// Adds the binding to every map in the category for that controller.
		var maps = input.controllers.maps.GetMapsInCategory(controllerType, controllerId, mapCategoryId);
		
		foreach (var map in maps)
		{
			map.CreateActionElementMap(newElementId, actionId);
		}
	}

	public static bool MapCategoryHasAction(this Player input, ControllerType controllerType, int controllerId, int actionId, int newElementId, int mapCategoryId)
	{
		var maps = input.controllers.maps.GetMapsInCategory(controllerType, controllerId, mapCategoryId);

		foreach (var map in maps)
		{
			// True at the first map in the category that binds the action; no maps gives false.
			var actionElementMap = map.GetFirstElementMapMatch(aem => aem.actionId == actionId);
			if (actionElementMap != null)
				return true;
		}

		return false;
	}
}

// More of RewiredUtilities: turning all map categories of a player but the current one on or off at
// once, the map category of the developer console, and map categories by purpose.
using System.Collections.Generic;
using Rewired;
using Player = Rewired.Player;

public static partial class RewiredUtilities
{
	/// <summary>
	/// Map categories that only the game's own tools use.
	/// </summary>
	public enum ControlMap
	{
		/// <summary>The developer console's input field and history.</summary>
		DevConsole = 12
	}

	/// <summary>
	/// Map categories by what their actions are for (values are Rewired map category ids).
	/// </summary>
	public enum MapCategory
	{
		/// <summary>The actions shared by moving and interacting in the world.</summary>
		CommonActions = Prinelix.RewiredMapCategory.Default,
		/// <summary>The dialog the bed shows before sleeping.</summary>
		BedDialog = Prinelix.RewiredMapCategory.Dialogue
	}

	public static void SetAndCacheMapsEnabled(this Player input, bool enabled, MapCategory mapCategory)
	{
		SetAndCacheMapsEnabled(input, enabled, (int)mapCategory);
	}

	public static void SetAndCacheMapsEnabled(this IEnumerable<Player> inputs, bool enabled, MapCategory mapCategory)
	{
		SetAndCacheMapsEnabled(inputs, enabled, (int)mapCategory);
	}

	/// <summary>
	/// Sets every map category of each player but the current map on or off (on when no state is
	/// given), caching each state as the three-argument overload does.
	/// </summary>
	public static void SetAndCacheMapsEnabled(this IEnumerable<Player> inputs, bool state = true)
	{
		foreach (var input in inputs)
			SetAndCacheMapsEnabled(input, state);
	}

	/// <summary>
	/// Sets every map category of the player but the current map (the one last enabled) on or off,
	/// on when no state is given, caching each state. Enabling one category and then disabling
	/// "the rest" this way leaves only that category on; calling it again with no state undoes it.
	/// </summary>
	public static void SetAndCacheMapsEnabled(this Player input, bool state = true)
	{
		int current = _currentMapId;
		foreach (InputMapCategory category in ReInput.mapping.MapCategories)
		{
			if (category.id != current)
				SetAndCacheMapsEnabled(input, state, category.id);
		}
		_currentMapId = current;
	}

	/// <summary>
	/// Disables the maps of the other players (the player itself is left as it is).
	/// </summary>
	public static void DisableMaps(this Player input, IEnumerable<Player> others)
	{
		DisableMaps(others);
	}

	/// <summary>
	/// Restores the cached maps of the other players (the player itself is left as it is).
	/// </summary>
	public static void RestoreMapsEnabled(this Player input, IEnumerable<Player> others)
	{
		RestoreMapsEnabled(others);
	}
}

/*
 * Holds the raycaster and interacter that input handlers share, plus a current handler that can be
 * swapped.
 */
using Prinelix.Persistent;
using UnityEngine;

namespace Prinelix.Crafting
{
	public interface IGameInputController
	{
		Raycaster Raycaster { get; }
		Interacter Interacter { get; }
		IGameInputHandler CurrentHandler { set; get; }
	}
}

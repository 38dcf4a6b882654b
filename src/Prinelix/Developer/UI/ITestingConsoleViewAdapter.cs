/*
 * Testing console view with fly-mode and create-prefab buttons, a list element prefab and the
 * GameObject that contains the prefab list.
 */
using Prinelix.UI;
using UnityEngine;

namespace Prinelix.Developer.UI
{
	public interface ITestingConsoleViewAdapter : IViewAdapter
	{
		ILabelButtonViewAdapter FlyModeButton { get; }
		ILabelButtonViewAdapter CreatePrefabButton { get; }
		UPrefabListElement PrefabListElementPrefab { get; }
		GameObject PrefabListContainer { get; }
	}
}

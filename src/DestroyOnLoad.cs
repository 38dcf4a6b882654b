/*
 * Listens for scene loads while it lives and destroys its own GameObject when any scene other than
 * the main menu loads.
 */
using Prinelix.Intro;
using Prinelix.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DestroyOnLoad : MonoBehaviour
{
	private void OnEnable()
	{
		SceneManager.sceneLoaded += SceneManager_SceneLoaded;
	}

	private void OnDestroy()
	{
		SceneManager.sceneLoaded -= SceneManager_SceneLoaded;
	}

	private void SceneManager_SceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (scene.buildIndex != (int)SceneIndex.MainMenu)
		{
			BravaNia.Destroy<GameObject>(gameObject);
		}
	}
}

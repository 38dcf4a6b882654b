/*
 * MonoBehaviour exposing a GameObject to bake and a private AmplifyImpostor reference.
 */
using AmplifyImpostors;
using UnityEngine;

public class ImpostorBaker : MonoBehaviour
{
	public GameObject ObjectToBake;

	private AmplifyImpostor _amplify;
}

/*
 * On Start, builds a 32-entry table with one cull distance per Unity layer and assigns it to every
 * camera in Prinelix.Cameras.AllCameras, with spherical culling turned on. Layers left at zero use
 * the camera's far clip plane, and terrain details are fixed at 30.
 */
using Prinelix;
using UnityEngine;

public class CullingSettings : MonoBehaviour
{
	[SerializeField]
	private float _interactiveObjectsCullingDistance = 40f;

	[SerializeField]
	private float _terrainObjectCullingDistance = 80f;

	private void Start()
	{
		float[] layerCullDistances = new float[32];
		layerCullDistances[Layers.INTERACTIVE_OBJECTS] = _interactiveObjectsCullingDistance;
		layerCullDistances[Layers.PARTICLES] = _interactiveObjectsCullingDistance;
		layerCullDistances[Layers.TERRAIN_OBJECTS] = _terrainObjectCullingDistance;
		layerCullDistances[Layers.TERRAIN_DETAILS] = 30f;
		foreach (IGameCamera allCamera in Prinelix.Cameras.AllCameras)
		{
			allCamera.Camera.layerCullDistances = layerCullDistances;
			allCamera.Camera.layerCullSpherical = true;
		}
	}
}

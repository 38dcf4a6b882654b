/*
 * On start, limits the attached camera to the layers in _refractionCullingMask and sets per-layer
 * cull distances: near for interactive and terrain objects, far for interactive trees and terrain.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class RefractionCullingSettings : MonoBehaviour
{
    [SerializeField]
    private LayerMask _refractionCullingMask;

    [SerializeField]
    private float _cullingDistanceNear = 30f;

    [SerializeField]
    private float _cullingDistanceFar = 30f;

    private void Start()
    {
        // SET CAM CULLING DISTANCE TO LAYERS
        float[] cullDistances = new float[32]; // WARNING - LAYERS SHOULD BE EXACTLY 32 ON DISK!
        // Layers left at 0 fall back to the camera's far clip plane.
        cullDistances[Layers.INTERACTIVE_OBJECTS] = _cullingDistanceNear;
        cullDistances[Layers.TERRAIN_OBJECTS] = _cullingDistanceNear;
        cullDistances[Layers.INTERACTIVE_TREES] = _cullingDistanceFar;
        cullDistances[Layers.TERRAIN] = _cullingDistanceFar;

        Camera camera = GetComponent<Camera>();
        camera.layerCullDistances = cullDistances;
        camera.cullingMask = _refractionCullingMask;
    }
}

// The registry of the game's cameras (one per local player), with the visibility, culling and
// underwater tests the world's renderers and the audio ask of them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
    public static class Cameras
    {
        /// <summary>
        /// Height of the sea surface; the ocean is flat at this height.
        /// </summary>
        private const float SEA_LEVEL = 0f;

        private static readonly List<IGameCamera> _allCameras = new List<IGameCamera>();
        private static readonly Plane[] _planes = new Plane[6];

        /// <summary>
        /// Field of view of a player camera when nothing zooms it.
        /// </summary>
        public static float DefaultFOV = 60f;

        /// <summary>
        /// The registered cameras, in the order they were added.
        /// </summary>
        public static IList<IGameCamera> AllCameras => _allCameras;

        /// <summary>
        /// Raised before a camera culls, with that camera.
        /// </summary>
        public static event Action<Camera> OnPreCull;

        public static void AddCamera(IGameCamera camera)
        {
            if (camera != null && !_allCameras.Contains(camera))
                _allCameras.Add(camera);
        }

        public static void RemoveCamera(IGameCamera camera)
        {
            _allCameras.Remove(camera);
        }

        /// <summary>
        /// The camera the post effects sit on: the first registered camera, else the main camera.
        /// </summary>
        public static Camera GetPostCamera()
        {
            for (int i = 0; i < _allCameras.Count; i++)
            {
                var camera = _allCameras[i]?.Camera;
                if (camera != null)
                    return camera;
            }
            return Camera.main;
        }

        /// <summary>
        /// True when a point is below the sea surface.
        /// </summary>
        public static bool IsUnderwater(Transform transform)
        {
            return transform != null && transform.position.y < SEA_LEVEL;
        }

        /// <summary>
        /// True when no registered camera is within the distance of the position.
        /// </summary>
        public static bool IsCulled(Vector3 position, float distance)
        {
            float sqrDistance = distance * distance;
            for (int i = 0; i < _allCameras.Count; i++)
            {
                var camera = _allCameras[i]?.Camera;
                if (camera == null)
                    continue;
                if ((camera.transform.position - position).sqrMagnitude <= sqrDistance)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True when the bounds are inside the view of at least one registered camera.
        /// </summary>
        public static bool IsVisible(Bounds bounds)
        {
            for (int i = 0; i < _allCameras.Count; i++)
            {
                var camera = _allCameras[i]?.Camera;
                if (camera == null)
                    continue;
                PrinelixGeometryUtility.CalculateFrustumPlanes(_planes, camera.projectionMatrix * camera.worldToCameraMatrix);
                if (PrinelixGeometryUtility.TestPlanesAABB(_planes, bounds))
                    return true;
            }
            return false;
        }
    }
}

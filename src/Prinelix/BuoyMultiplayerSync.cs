// The giant squid's buoy environment as a networked object: the master spawns it under the mission's
// asset loader; a client, which receives it by replication, attaches it there itself.
using UnityEngine;

namespace Prinelix
{
    public class BuoyMultiplayerSync : MonoBehaviour
    {
        /// <summary>
        /// Parents the environment to the mission's asset loader, keeping where it is in the world.
        /// False when the scene has no mission asset loader yet.
        /// </summary>
        public bool TryToAttachToBouy()
        {
            var loader = FindObjectOfType<MissionAssetLoader>();
            if (loader == null)
                return false;
            if (transform.parent != loader.transform)
                transform.SetParent(loader.transform, true);
            return true;
        }
    }
}

/*
 * Base component that wires a mission controller to its listeners on Start, unwires it on
 * OnDestroy, and after wiring can link the mission to an environment object chosen in the
 * inspector. Subclasses supply the wiring through WireMission and UnwireMission.
 */
using Renmelia;
using UnityEngine;

namespace Prinelix
{
    public abstract class MissionInitializerBase : MonoBehaviour
    {
        public enum LinkWithEnvironmentType
        {
            None,
            Client_LuscaTheSquid
        }

        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField]
        private MissionControllerBase _mission;

        [SerializeField]
        private LinkWithEnvironmentType LinkWithEnvironment;

        protected MissionControllerBase Mission => this._mission;

        protected abstract void WireMission();
        protected abstract void UnwireMission();

        protected virtual void Start()
        {
            WireMission();
            LinkWithEnvironmentGameobject();
        }

        protected virtual void OnDestroy()
        {
            UnwireMission();
        }

        private void LinkWithEnvironmentGameobject()
        {
            switch (LinkWithEnvironment)
            {
                case LinkWithEnvironmentType.None:
                    break;
                case LinkWithEnvironmentType.Client_LuscaTheSquid:
                    // Only clients link: when the scene holds a BuoyMultiplayerSync, the one found
                    // is asked to attach, and any other mode skips this.
                    if (Game.Mode.IsClient())
                    {
                        var buoy = FindObjectOfType<BuoyMultiplayerSync>();
                        if (buoy)
                        {
                            buoy.TryToAttachToBouy();
                        }
                    }
                    break;
                default:
                    break;
            }
        }

    }
}

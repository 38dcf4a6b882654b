// The stand-in items a player's hands show during an event (kindling while lighting a fire, the knife
// and the reward while skinning, the paddle in a life raft); the Holder keeps them.
using System;
using System.Collections.Generic;
using Prinelix.Crafting;
using UnityEngine;

namespace Renmelia.Achievements
{
    [Serializable]
    public class EventItemProxies
    {
        /// <summary>
        /// One proxy object under the holding container, shown instead of a real item of its type.
        /// </summary>
        [Serializable]
        public class Proxy
        {
            public CraftingType Type;
            public GameObject Item;
        }

        [SerializeField]
        private List<Proxy> _proxies = new List<Proxy>();

        /// <summary>
        /// The proxy object of that type, or null when the hands have none.
        /// </summary>
        public GameObject GetProxy(CraftingType type)
        {
            foreach (var proxy in _proxies)
            {
                if (proxy != null && proxy.Type == type)
                {
                    return proxy.Item;
                }
            }
            return null;
        }

        /// <summary>
        /// True while any proxy is shown, so the hands count as holding something.
        /// </summary>
        public bool CheckProxiesActive()
        {
            foreach (var proxy in _proxies)
            {
                if (proxy != null && proxy.Item != null && proxy.Item.activeSelf)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

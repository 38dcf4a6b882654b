/*
 * Scene-wide registry of UI components, reachable statically by type; a duplicate instance
 * destroys its whole game object in Awake.
 */
using Prinelix.Utilities;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prinelix.UI
{
    public class GameUI : MonoBehaviour
    {
        private static GameUI _Instance;

        [SerializeField]
        private List<MonoBehaviour> _components;

        private void Awake()
        {
            if (_Instance != null)
            {
                gameObject.Destroy();
                return;
            }
            _Instance = this;
        }

        private void OnDestroy()
        {
            // A destroyed duplicate must not clear the registered instance.
            if (_Instance != this)
            {
                return;
            }
            _Instance = null;
        }

        public static T GetUIComponent<T>() where T : Component
        {
            // Matches the exact runtime type, so subclasses of T are not found; returns null when
            // there is no registry or no match.
            return _Instance?._components.FirstOrDefault(thing => thing.GetType() == typeof(T)) as T;
        }
    }
}

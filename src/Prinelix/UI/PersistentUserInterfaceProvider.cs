/*
 * Keeps one UserInterfaceProvider alive across scene loads. The first one to wake becomes Instance
 * and is kept by DontDestroyOnLoad, while any later copy destroys its own GameObject.
 */
using UnityEngine;

using Prinelix.Utilities;

namespace Prinelix.UI
{
    public class PersistentUserInterfaceProvider : UserInterfaceProvider
    {
        public static PersistentUserInterfaceProvider Instance { get; private set; }

        void Awake()
        {
            if (Instance != null)
            {
                Prinelix.Utilities.BravaNia.Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        void OnDestroy()
        {
            // A destroyed duplicate never clears the Instance that was kept.
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}

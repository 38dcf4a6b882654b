/*
 * On Awake, asks the serialized provider for a UserInterface and assigns it to every Selectable
 * under this transform, including inactive ones. A null result leaves all of them untouched.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    public class UserInterfaceAssigner : MonoBehaviour
    {
        [SerializeField]
        private UserInterfaceProviderBase m_userInterfaceProvider;

        // Awake is called when the script instance is being loaded.
        private void Awake()
        {
            var userInterface = m_userInterfaceProvider.GetUserInterface();
            if(userInterface == null)
                return;

            // Passing true includes inactive children, so controls that are hidden at load time
            // are assigned too.
            foreach(var selectable in transform.GetComponentsInChildren<Selectable>(true))
            {
                selectable.SetUserInterface(userInterface);
            }
        }
    }
}

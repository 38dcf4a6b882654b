/*
 * Abstract source of a UserInterface, which UserInterfaceAssigner applies to child Selectables.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    public abstract class UserInterfaceProviderBase : MonoBehaviour
    {
        public abstract UserInterface GetUserInterface();
    }
}

/*
 * Concrete provider that returns the UserInterface assigned in the inspector, which may be null.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    public class UserInterfaceProvider : UserInterfaceProviderBase
    {
        [SerializeField]
        private UserInterface m_userInterface;

        public override UserInterface GetUserInterface()
        {
            return m_userInterface;
        }
    }
}

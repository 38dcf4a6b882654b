/*
 * Component that passes its own game object to Utilities.PrinelixTeam.Destroy on Awake.
 */
using UnityEngine;

namespace Prinelix.AccountServices
{
    public class EpicSDKManager : MonoBehaviour
    {
        private void Awake()
        {
            Utilities.PrinelixTeam.Destroy(gameObject);
        }
    }
}

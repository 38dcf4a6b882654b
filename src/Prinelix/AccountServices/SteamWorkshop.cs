/*
 * Declares an empty MonoBehaviour with no fields, methods or callbacks.
 */
using Steamworks;
using UnityEngine;
using Prinelix.Events;

namespace Prinelix.AccountServices
{
    public class SteamWorkshop : MonoBehaviour
    {
    }
}

/*
 * Declares an empty MonoBehaviour with no fields, methods or callbacks.
 */
using Prinelix.AccountServices;
using Steamworks;
using UnityEngine;

namespace Prinelix.AccountServices
{
    public class SteamManager : MonoBehaviour
    {
    }
}

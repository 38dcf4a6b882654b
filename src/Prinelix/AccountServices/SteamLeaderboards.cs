/*
 * Declares an empty MonoBehaviour with no fields, methods or callbacks.
 */
using Prinelix.Events;
using Prinelix.Obfuscated.Serialization;
using Prinelix.Obfuscated.Users;
using Steamworks;
using UnityEngine;

namespace Prinelix.AccountServices
{
    public class SteamLeaderboards : MonoBehaviour
    {
    }
}

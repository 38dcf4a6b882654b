/*
 * Declares an empty MonoBehaviour with no fields, methods or callbacks.
 */
using UnityEngine;

namespace Prinelix.AccountServices
{
    public class GdkAchievements : MonoBehaviour
    {
    }
}

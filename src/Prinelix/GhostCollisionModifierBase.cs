/*
 * Lets a component veto a ghost trigger contact by returning false.
 */
using UnityEngine;

namespace Prinelix
{
    public abstract class GhostCollisionModifierBase : MonoBehaviour
    {
        public abstract bool ValidateCollision( Collider other );
    }
}

/*
 * Gives access to a ragdoll part's rigidbody, its owning InteractiveObject and its collider; the
 * collider is looked up on first use and cached.
 */
using UnityEngine;

namespace Prinelix
{
    /// <summary> This class is used for our inventory ragdolls </summary>
    [RequireComponent( typeof( Collider ) )]
    [RequireComponent( typeof( Rigidbody ) )]
    public class RagdollChild: MonoBehaviour
    {
        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField]
        private Rigidbody           _rigidbody;
        [SerializeField]
        private InteractiveObject   _interactiveObject;

        private Collider _collider;


        //----------------------------------------------
        public Rigidbody Rigidbody
        {
            get { return _rigidbody; }
        }


        public InteractiveObject InteractiveObject
        {
            get { return _interactiveObject; }
        }

        public Collider Collider
        {
            get
            {
                // Unity's overloaded bool check also treats a destroyed collider as missing, so it
                // is looked up again.
                if(!_collider)
                {
                    _collider = GetComponent<Collider>();
                }
                
                return _collider;
            }
        }
    }
}

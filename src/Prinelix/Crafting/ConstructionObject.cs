/*
 * Base for placeable crafted objects: it exposes the data a placement ghost is built from, such as
 * collider type, mesh, materials, collider object and reach. OwnerPlacing moves a ghost transform
 * by running its pose through every placement modifier in turn and then through the connector's
 * checks, and replicas reuse the same path. OnCrafted forwards the crafting player to a serialized
 * event. The physics overrides lock or release the rigidbody's constraints after the base class
 * has run.
 */
using UnityEngine;
using Prinelix.Utilities;
using Renmelia;

namespace Prinelix.Crafting
{
    public class ConstructionObject : InteractiveObject, ICraftable
    {

        [Header("CRAFTING")]
        [SerializeField]
        private GhostCollider.ColliderType _colliderType;
        [SerializeField]
        private bool _craftImmediate;
        [SerializeField]
        private Mesh _ghostMesh;
        [SerializeField]
        private Renderer _ghostRenderer;
        [SerializeField]
        private GameObject _ghostColliders;
        [SerializeField]
        private float _placingDistance = 4.0f;
        [SerializeField]
        private bool _canPlace;
        [SerializeField]
        [PREFAB_PROCESSOR_GetComponents]
        private PlacementModifier[] _placementModifiers;
        [SerializeField]
        [PREFAB_PROCESSOR_GetComponent]
        private Connector _myConnector;
        [UnityEngine.Serialization.FormerlySerializedAs("_onCrafted")]
        [SerializeField]
        [HideInInspector]
        private InteracterUnityEvent _crafted;

        public int CreatorId { get; set; }

        public GhostCollider.ColliderType ColliderType
        {
            get { return _colliderType; }
        }

        public bool CraftImmediate
        {
            get { return _craftImmediate; }
        }

        public Mesh GhostMesh
        {
            get { return _ghostMesh; }
        }

        public virtual Material[] GhostMaterials
        {
            // Reading this needs _ghostRenderer assigned; it hands back that renderer's shared
            // materials.
            get { return _ghostRenderer.sharedMaterials; }
        }

        public GameObject GhostColliders
        {
            get
            {
                // When no collider object is assigned, this object itself is cached and returned
                // from then on.
                if (!_ghostColliders)
                {
                    _ghostColliders = gameObject;
                }
                return _ghostColliders;
            }
        }

        public float PlacingDistance
        {
            get { return _placingDistance; }
        }

        public bool CanPlace
        {
            get { return _canPlace; }
            set { _canPlace = value; }
        }

        public virtual void OnBeginCrafting() { }

        public bool OwnerPlacing(Transform ghost, PrinelixRay ray, float yRotation)
        {
            // The pose starts at the ghost's current position and rotation, and each modifier
            // receives the previous modifier's output, so their order in the array changes the
            // final pose.
            var placement = new Placement();
            placement.Position = ghost.position;
            placement.Rotation = ghost.rotation;
            for (var i = 0; i < _placementModifiers.Length; i++)
            {
                placement = _placementModifiers[i].Modify(placement, ray);
            }

            var result = true;
            // Without a connector the result stays true; otherwise checks run in order, each with
            // a null second argument, and stop at the first one that fails, leaving result false.
            if(_myConnector!=null)
            {
                for (var i = 0; i < _myConnector.Checks.Count; i++)
                {
                    result = _myConnector.Checks[i].Check(placement, null);
                    if (!result)
                    {
                        break;
                    }
                }
            }


            // The ghost is moved even when a check fails, so the preview still tracks the modified
            // pose while the return value reports it as blocked.
            ghost.position = placement.Position;
            // The extra yaw multiplies on the right, so it turns about the ghost's own up axis
            // after the modifiers' rotation; for example yRotation 90 gives a quarter turn around
            // the snapped orientation.
            ghost.rotation = placement.Rotation * Quaternion.Euler(new Vector3(0f, yRotation, 0));

            return result;
        }

        public bool ReplicantPlacing(Transform ghost, PrinelixRay ray, float yRotation)
        {
            // Replicas use exactly the owner's placement logic.
            return OwnerPlacing(ghost, ray, yRotation);
        }

        public virtual void Place()
        {
        }

        /// <summary>
        /// Checks up close crafting position
        /// </summary>
        public virtual bool CheckProximity(Transform ghost)
        {
            return false;
        }

        public virtual void OnCrafted(IPlayer player)
        {
            // The event is optional; a null field is skipped.
            _crafted?.Invoke(player);
        }

        public override void EnablePhysics()
        {
            base.EnablePhysics();
            if (rigidbody)
            {
                // Releasing all constraints lets the body move and rotate freely once physics is
                // on.
                rigidbody.constraints = RigidbodyConstraints.None;
            }
        }

        public override void DisablePhysics()
        {
            base.DisablePhysics();
            if (rigidbody)
            {
                // Freezing both position and rotation keeps the body still while physics is off.
                rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition;
            }
        }

        public void SetRigidBodyMass(float mass)
        {
            if (rigidbody)
            {
                rigidbody.mass = mass;
            }
        }

        public float GetRigidBodyMass()
        {
            if (!rigidbody)
            {
                // Objects without a rigidbody report a mass of zero instead of failing.
                return 0;
            }
            return rigidbody.mass;
        }
    }
}

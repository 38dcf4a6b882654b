// Stand-in for UnityEngine physics: the value types and enums (RaycastHit, Collision, ControllerColliderHit, ForceMode, ...).
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }

    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    [System.Flags]
    public enum CollisionFlags { None = 0, Sides = 1, CollidedSides = 1, Above = 2, CollidedAbove = 2, Below = 4, CollidedBelow = 4 }

    public struct RaycastHit
    {
        internal Collider m_Collider;

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => m_Collider;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                if (body != null) return body.transform;
                return m_Collider != null ? m_Collider.transform : null;
            }
        }
    }

    /// <summary>
    /// Unity's Collision also exposes collider, rigidbody, gameObject, contacts and impulse, while
    /// this stub offers only transform and relativeVelocity.
    /// </summary>
    public class Collision
    {
        internal Collider m_Collider;
        internal Vector3 m_RelativeVelocity;

        public Transform transform
        {
            get
            {
                Rigidbody body = m_Collider != null ? m_Collider.attachedRigidbody : null;
                if (body != null) return body.transform;
                return m_Collider != null ? m_Collider.transform : null;
            }
        }

        public Vector3 relativeVelocity => m_RelativeVelocity;
    }

    /// <summary>
    /// Unity's ControllerColliderHit also exposes collider, controller, point and move data, while
    /// here only transform and normal exist.
    /// </summary>
    public class ControllerColliderHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Normal;

        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Vector3 normal => m_Normal;
    }
}

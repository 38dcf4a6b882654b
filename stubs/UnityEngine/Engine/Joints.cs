// Stand-in for UnityEngine joints: they hold their settings and links; they do not constrain the bodies.
namespace UnityEngine
{
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public float breakForce { get; set; } = float.PositiveInfinity;
        public float breakTorque { get; set; } = float.PositiveInfinity;
    }

    public class FixedJoint : Joint
    {
    }

    public class SpringJoint : Joint
    {
    }
}

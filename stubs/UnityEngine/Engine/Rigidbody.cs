// Stand-in for UnityEngine.Rigidbody and PhysicMaterial: a body moves by its velocity (and gravity) on each fixed step.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        internal float dynamicFriction { get; set; } = 0.6f;
        internal float staticFriction { get; set; } = 0.6f;
        internal float bounciness { get; set; }

        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
    }

    public class Rigidbody : Component
    {
        private Vector3 m_Velocity;
        internal Vector3 m_StepVelocity;   // the velocity of the last step before contacts stopped it (what a collision reports)
        private Vector3 m_AngularVelocity;
        private bool m_Sleeping;
        private Vector3 m_CenterOfMass;
        private bool m_CenterOfMassSet;

        public Rigidbody()
        {
            Physics.Register(this);
        }

        public Vector3 velocity
        {
            get => m_Velocity;
            set { m_Velocity = value; m_Sleeping = false; }
        }

        public Vector3 angularVelocity
        {
            get => m_AngularVelocity;
            set { m_AngularVelocity = value; m_Sleeping = false; }
        }

        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public bool freezeRotation
        {
            get => (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation;
            set => constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation;
        }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        internal float maxAngularVelocity { get; set; } = 7f;

        internal Vector3 centerOfMass
        {
            get => m_CenterOfMassSet ? m_CenterOfMass : Vector3.zero;
            set { m_CenterOfMass = value; m_CenterOfMassSet = true; }
        }

        internal Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        /// <summary>
        /// The transform moves at once here; in Unity, MovePosition takes effect during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
        public void WakeUp() { m_Sleeping = false; }

        private Vector3 VelocityChange(Vector3 force, ForceMode mode)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: return force / m * Time.fixedDeltaTime;
                case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
                case ForceMode.Impulse: return force / m;
                default: return force;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // The velocity changes at once here, so reading velocity right after AddForce shows
            // the push; Unity gathers forces and applies them during the next simulation step.
            velocity += VelocityChange(force, mode);
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // Torque is divided by the mass here, as if it were a force; Unity divides torque by
            // the body's inertia tensor.
            angularVelocity += VelocityChange(torque, mode);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            AddForce(force, mode);
            Vector3 arm = position - worldCenterOfMass;
            AddTorque(Vector3.Cross(arm, force), mode);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 dir = worldCenterOfMass - explosionPosition;
            float dist = dir.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            Vector3 n = dist > 0f ? dir / dist : Vector3.up;
            // The upwards modifier is added to the direction's y here; Unity instead moves the
            // apparent explosion point down by that amount before taking the direction.
            n.y += upwardsModifier;
            AddForce(n.normalized * explosionForce * falloff, mode);
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint)
        {
            return m_Velocity + Vector3.Cross(m_AngularVelocity, worldPoint - worldCenterOfMass);
        }

        internal bool IsLive
        {
            get
            {
                if (this == null) return false;
                GameObject go = gameObject;
                return go != null && go.IsLive;
            }
        }

        /// <summary>One fixed step: gravity, drag, then move by the velocities, honouring the constraints.</summary>
        internal void Integrate(float dt)
        {
            if (isKinematic || m_Sleeping) return;
            Vector3 v = m_Velocity;
            if (useGravity) v += Physics.gravity * dt;
            if (drag > 0f) v *= 1f / (1f + drag * dt);
            RigidbodyConstraints c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            m_Velocity = v;

            Vector3 w = m_AngularVelocity;
            if (angularDrag > 0f) w *= 1f / (1f + angularDrag * dt);
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
            if (maxAngularVelocity > 0f && w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;
            m_AngularVelocity = w;

            Transform t = transform;
            if (v != Vector3.zero) t.position = t.position + v * dt;
            float angle = w.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f) t.rotation = Quaternion.AngleAxis(angle, w.normalized) * t.rotation;
        }

        internal void StopAlong(Vector3 normal)
        {
            float into = Vector3.Dot(m_Velocity, normal);
            if (into < 0f) m_Velocity -= normal * into;
        }
    }
}

/*
 * Simulates one agent of a flock using steering rules. DoFlock resets the acceleration and adds
 * weighted separation, alignment and cohesion forces computed from a neighbour list. DoBounds
 * pulls the agent back toward a centre once it strays past a radius, and DoRepel pushes it away
 * from repellers that are inside their radius. DoUpdate then integrates the accumulated
 * acceleration into a speed-capped velocity and moves the position. Most forces share one pattern:
 * a full-speed desired velocity, minus the current velocity, clamped to the steer limit and scaled
 * by a weight. The structs at the end wrap a fixed point or a Transform as a position, and pair a
 * position with a radius and an id for use as an attracter or repeller.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
    public class Boid
    {
        public Vector3 Position => _position;

        public Vector3 Velocity => _velocity;

        private Vector3 _position;
        private Vector3 _velocity;
        /// <summary>
        /// Sum of the forces applied this step. Only DoFlock zeroes it, so forces added by DoBounds
        /// and DoRepel on updates without a DoFlock call carry over into later updates until the
        /// next DoFlock.
        /// </summary>
        private Vector3 _acceleration;

        private readonly float _maxSpeed;
        private readonly float _maxSteer;
        private readonly float _avoidanceWeight;
        private readonly float _allignmentWeight;
        private readonly float _cohesionWeight;
        private readonly float _boundsWeight;

        /// <summary>
        /// Distances are stored squared so that neighbour tests can compare sqrMagnitude values
        /// without a square root per pair; for example, an avoidance distance of 2 is stored as 4.
        /// </summary>
        private readonly float _sqrAvoidanceDistance;
        private readonly float _sqrAllignmentDistance;
        private readonly float _sqrCohesionDistance;

        /// <summary>
        /// Neighbours closer than this are ignored by the flocking rules, which also keeps the
        /// 1/distance terms finite. This includes the boid itself, at distance zero, when it
        /// appears in its own neighbour list.
        /// </summary>
        private const float _minDistance = 0.02f;
        private const float _sqrMinDistance = _minDistance * _minDistance;

        /// <summary>
        /// Squared radius beyond which DoBounds starts steering the boid back; the settings
        /// constructor fills it from settings.BoundsRadius.
        /// </summary>
        private readonly float _sqrBoundsSize;

        private BoundsType _boundsType;

        public Boid(Vector3 position, Vector3 velocity, float maxSpeed, float maxSteer, 
            float avoidanceDistance, float allignmentDistance, float cohesionDistance,
            float avoidanceWeight, float allignmentWeight, float cohesionWeight, float boundsWeight, float boundsSize, BoundsType boundsType)
        {
            _position = position;
            _velocity = velocity;
            
            _maxSpeed = maxSpeed;
            _maxSteer = maxSteer;

            _avoidanceWeight = avoidanceWeight;
            _allignmentWeight = allignmentWeight;
            _cohesionWeight = cohesionWeight;
            _boundsWeight = boundsWeight;
            
            _sqrAvoidanceDistance = avoidanceDistance * avoidanceDistance;
            _sqrAllignmentDistance = allignmentDistance * allignmentDistance;
            _sqrCohesionDistance = cohesionDistance * cohesionDistance;

            _sqrBoundsSize = boundsSize * boundsSize;

            _boundsType = boundsType;

            // Circle bounds confine the boids to the horizontal plane at world height zero. The
            // vertical components are dropped here, in Reinitialize and in DoUpdate.
            if (_boundsType == BoundsType.Circle)
            {
                _position.y = 0;
                _velocity.y = 0;
            }
        }

        /// <summary>
        /// Convenience overload that unpacks a FlockSettings instance; BoundsRadius becomes the
        /// bounds size.
        /// </summary>
        public Boid(Vector3 position, Vector3 velocity, FlockSettings settings) : this(position, velocity, settings.MaxSpeed, settings.MaxSteer, 
            settings.AvoidanceDistance, settings.AllignmentDistance, settings.CohesionDistance, 
            settings.AvoidanceWeight, settings.AllignmentWeight, settings.CohesionWeight, settings.BoundsWeight, settings.BoundsRadius, settings.BoundsType)
        {
        }
        
        /// <summary>
        /// Gives the boid a new start state while keeping all tuning values. The acceleration is
        /// left as it was until the next DoFlock clears it.
        /// </summary>
        public void Reinitialize(Vector3 position, Vector3 velocity)
        {
            _position = position;
            _velocity = velocity;
            
            if (_boundsType == BoundsType.Circle)
            {
                _position.y = 0;
                _velocity.y = 0;
            }
        }

        /// <summary>
        /// The step value scales the acceleration, so passing a tick count applies the accumulated
        /// acceleration that many times over in one update. For example, step 3 with acceleration
        /// (0,0,1) adds (0,0,3) to the velocity before the speed cap; dt scales only the movement.
        /// </summary>
        public void DoUpdate(float dt, float step = 1)
        {
            if (_boundsType == BoundsType.Circle)
            {
                // Zeroing only the vertical acceleration keeps circle-bound boids on their plane,
                // since their velocity and position had y set to zero at setup.
                _acceleration.y = 0;
            }

            // Keeps the velocity from before this update so a caller can blend the old and new
            // headings; FlockFish lerps from Vel to Velocity to build each boid's rotation.
            Vel = _velocity;
            _velocity += _acceleration * step;
            // The cap is applied after the acceleration, so no combination of forces can push the
            // speed above _maxSpeed.
            _velocity = Vector3.ClampMagnitude(_velocity, _maxSpeed);
            _position += _velocity * dt;
        }

        /// <summary>
        /// Velocity from before the latest DoUpdate; it stays zero until the first DoUpdate.
        /// </summary>
        public Vector3 Vel;

        public void DoFlock(IList<Boid> boids)
        {
            // Because the reset happens here, any force applied before DoFlock in the same update
            // is discarded, while forces applied after it add on top of the flocking force.
            _acceleration = Vector3.zero;
            ApplyForce(Interact(boids));
        }
        
        public void DoBounds(Vector3 target)
        {
            // A zero weight turns the bounds force off entirely and also skips the distance test.
            if (_boundsWeight == 0) return;
            
            Vector3 force = target - Position;
            // Nothing happens inside the radius. For example, with BoundsRadius 10 (squared 100),
            // a boid 11 units out (121) is steered back and one 9 units out (81) is not.
            if (force.sqrMagnitude > _sqrBoundsSize)
            {
                // The desired velocity is full speed toward the centre, and subtracting the
                // current velocity gives the change needed. For example, maxSpeed 2, zero velocity
                // and a centre along +x give (2,0,0), which a maxSteer of 0.5 clamps to (0.5,0,0)
                // before weighting.
                force.Normalize();
                force *= _maxSpeed;
                force -= _velocity;
                force = Vector3.ClampMagnitude(force, _maxSteer) * _boundsWeight;
                ApplyForce(force);
            }
        }
        
        public void DoRepel(IList<IAttracterRepeller> repellers)
        {
            // An empty list leaves the acceleration untouched.
            if (repellers.Count == 0) return;
            Vector3 kForce = Vector3.zero;
            int count = 0;
            for (int k = 0; k < repellers.Count; k++)
            {
                var repeller = repellers[k];
                var diff = Position - repeller.Position; 
                var sqrMagnitude = diff.sqrMagnitude;
                // Each repeller acts only inside its own radius, compared squared.
                if (sqrMagnitude < (repeller.Radius * repeller.Radius))
                {
                    // The unit direction away from the repeller, divided by the distance, gives a
                    // push of magnitude 1/d. A repeller 0.5 units away contributes 2, and one 4
                    // units away contributes 0.25.
                    kForce += diff.normalized / Mathf.Sqrt(sqrMagnitude);
                    count++;
                }
            }
            if (count > 0)
            {
                // Unlike the other rules, the repel sum becomes a full-speed push with no velocity
                // subtraction, no steer clamp and no weight.
                kForce.Normalize();
                kForce *= _maxSpeed;
                ApplyForce(kForce);
            }
        }

        private void ApplyForce(Vector3 force)
        {
            _acceleration += force;
        }

        /// <summary>
        /// Computes all three flocking rules in one pass. Every neighbour beyond the minimum
        /// distance and inside the cohesion distance counts toward cohesion, and the avoidance and
        /// alignment tests are nested inside that check. A neighbour outside the cohesion distance
        /// therefore never counts for avoidance or alignment, even if those distances are larger.
        /// </summary>
        private Vector3 Interact(IList<Boid> boids)
        {
            Vector3 avoidance = Vector3.zero;
            Vector3 allignment = Vector3.zero;
            Vector3 cohesion = Vector3.zero;
            // Holds the steering force toward the centre; cohesion itself holds the summed, then
            // averaged, neighbour position.
            Vector3 cohesion2 = Vector3.zero;
            
            int avoidCount = 0;
            int allignCount = 0;
            int cohesionCount = 0;
            for (int i = 0; i < boids.Count; i++)
            {
                var b = boids[i];
                var diff = Position - b.Position;
                var sqrMagnitude = diff.sqrMagnitude;
                
                if (sqrMagnitude > _sqrMinDistance && sqrMagnitude < _sqrCohesionDistance)
                {
                    cohesion += b.Position;
                    cohesionCount++;

                    if (sqrMagnitude < _sqrAvoidanceDistance)
                    {
                        // Closer neighbours weigh more because the magnitude is 1/distance; for
                        // example, a neighbour at distance 0.5 contributes 2.
                        avoidance += diff.normalized / Mathf.Sqrt(sqrMagnitude);
                        avoidCount++;
                    }
                    
                    if (sqrMagnitude < _sqrAllignmentDistance)
                    {
                        // Sums the neighbours' velocities; only the direction of this sum is used
                        // below.
                        allignment += b.Velocity;
                        allignCount++;
                    }
                }
            }
            
            if (avoidCount > 0)
            {
                // Normalizing keeps only the direction of the summed push. It then becomes a
                // full-speed desired velocity, which is turned into a clamped, weighted steering
                // change.
                avoidance.Normalize();
                avoidance *= _maxSpeed;
                avoidance -= _velocity;
                avoidance = Vector3.ClampMagnitude(avoidance, _maxSteer);
                avoidance *= _avoidanceWeight;
            }
            if (allignCount > 0)
            {
                allignment.Normalize();
                allignment *= _maxSpeed;
                allignment -= _velocity;
                allignment = Vector3.ClampMagnitude(allignment, _maxSteer);
                allignment *= _allignmentWeight;
            }
            if (cohesionCount > 0)
            {
                // The average neighbour position is the seek target; for example, neighbours at
                // (0,0,0) and (2,0,0) give (1,0,0).
                cohesion /= cohesionCount;
                cohesion2 = Seek(cohesion);
                cohesion2 *= _cohesionWeight;
            }

            // Each of the up to three forces is clamped to _maxSteer before weighting, so their
            // sum can exceed _maxSteer when weights are above one or when several rules apply.
            return avoidance + allignment + cohesion2;
        }

        /// <summary>
        /// Single-rule version of the avoidance part of Interact, using the same thresholds and the
        /// same math.
        /// </summary>
        private Vector3 Avoid(IList<Boid> boids)
        {
            Vector3 force = Vector3.zero;
            int count = 0;
            for (int i = 0; i < boids.Count; i++)
            {
                var b = boids[i];
                var diff = Position - b.Position;
                var sqrMagnitude = diff.sqrMagnitude;
                if (sqrMagnitude > _sqrMinDistance && sqrMagnitude < _sqrAvoidanceDistance)
                {
                    force += diff.normalized / Mathf.Sqrt(sqrMagnitude);
                    count++;
                }
            }
            if (count > 0)
            {
                force.Normalize();
                force *= _maxSpeed;
                force -= _velocity;
                return Vector3.ClampMagnitude(force, _maxSteer) * _avoidanceWeight;
            }
            return Vector3.zero;
        }
        
        /// <summary>
        /// Single-rule alignment with the same filter and steering math as the alignment part of
        /// Interact; it reads the neighbours' _velocity field directly.
        /// </summary>
        private Vector3 Allign(IList<Boid> boids)
        {
            var force = Vector3.zero;
            int count = 0;
            for (int i = 0; i < boids.Count; i++)
            {
                var b = boids[i];
                var sqrMagnitude = (Position - b.Position).sqrMagnitude;
                if (sqrMagnitude > _sqrMinDistance && sqrMagnitude < _sqrAllignmentDistance)
                {
                    force += b._velocity;
                    count++;
                }
            }
            if (count > 0)
            {
                force.Normalize();
                force *= _maxSpeed;
                force -= _velocity;
                return Vector3.ClampMagnitude(force, _maxSteer) * _allignmentWeight;
            }
            return Vector3.zero;
        }
        
        /// <summary>
        /// Single-rule cohesion: averages the positions of in-range neighbours and seeks that
        /// point, scaled by the cohesion weight.
        /// </summary>
        private Vector3 Cohesion(IList<Boid> boids)
        {
            var force = Vector3.zero;
            int count = 0;
            for (int i = 0; i < boids.Count; i++)
            {
                var b = boids[i];
                var sqrMagnitude = (Position - b.Position).sqrMagnitude;
                if (sqrMagnitude > _sqrMinDistance && sqrMagnitude < _sqrCohesionDistance)
                {
                    force += b.Position;
                    count++;
                }
            }
            if (count > 0)
            {
                force /= count;
                return Seek(force) * _cohesionWeight;
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Steers toward a point and slows down on arrival: inside the avoidance distance, the
        /// desired speed falls with the squared distance ratio. For example, with an avoidance
        /// distance of 2 (squared 4) and a target 1 unit away (squared 1), the desired speed is
        /// 0.25 × _maxSpeed; from 2 units or more it is full speed.
        /// </summary>
        private Vector3 Seek(Vector3 target)
        {
            Vector3 force = target - Position;
            var sqrMagnitude = force.sqrMagnitude;
            
            // A target exactly at the boid's position yields no force.
            if (sqrMagnitude > 0)
            {
                force.Normalize();
                if (sqrMagnitude < _sqrAvoidanceDistance)
                    force *= _maxSpeed * (sqrMagnitude / _sqrAvoidanceDistance);
                else 
                    force *= _maxSpeed;
                    
                // Returns the change from the current to the desired velocity, limited to
                // _maxSteer; weighting is left to the caller.
                return Vector3.ClampMagnitude(force - _velocity, _maxSteer);
            }
            return Vector3.zero;
        }
    }
    
    /// <summary>
    /// Serializable point that never moves, exposed through IHavePosition.
    /// </summary>
    [System.Serializable]
    public struct FixedPosition : IHavePosition
    {
        [SerializeField] private Vector3 _position;
        
        public Vector3 Position => _position;
        
        public FixedPosition(Vector3 position)
        {
            _position = position;
        }
    }
    
    /// <summary>
    /// Reads the Transform's world position on every access, so it follows the object as it moves.
    /// </summary>
    [System.Serializable]
    public struct TransformPosition : IHavePosition
    {
        [SerializeField] private Transform _transform;
        
        public Vector3 Position => _transform.position;
        
        public TransformPosition(Transform transform)
        {
            _transform = transform;
        }
    }

    /// <summary>
    /// Pairs any position source with a radius and an id; Id defaults to -1 when none is given.
    /// </summary>
    public struct AttracterRepeller : IAttracterRepeller
    {
        private readonly IHavePosition _position;
        private readonly float _radius;
        private readonly int _id;
        
        public Vector3 Position => _position.Position;
        public float Radius => _radius;
        public int Id => _id;

        public AttracterRepeller(IHavePosition position, float radius, int id = -1)
        {
            _position = position;
            _radius = radius;
            _id = id;
        }
    }
    
    /// <summary>
    /// Inspector-editable variant built on TransformPosition. _id has no SerializeField, so Unity
    /// serialization stores only the transform and the radius.
    /// </summary>
    [System.Serializable]
    public struct TransformAttracterRepeller : IAttracterRepeller
    {
        [SerializeField] private TransformPosition _transformPosition;
        [SerializeField] private float _radius;
        private int _id;
        
        public Vector3 Position => _transformPosition.Position;
        public float Radius => _radius;
        public int Id => _id;

        public TransformAttracterRepeller(TransformPosition transformPosition, float radius, int id = -1)
        {
            _transformPosition = transformPosition;
            _radius = radius;
            _id = id;
        }
    }
}

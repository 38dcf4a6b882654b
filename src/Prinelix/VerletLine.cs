using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// Cable of CableSegments + 1 particles with pinned ends, stepped at a fixed substep and drawn
    /// through the LineRenderer.
    /// </summary>
    public class VerletLine : MonoBehaviour
    {
        #region Members
        [SerializeField]
        private LineRenderer _lineRenderer;

        private readonly List<VParticle> _particles = new List<VParticle>();

        public Transform CableStart=null;
        public Transform CableEnd=null;
        public float CableLength = 10;
        public int CableSegments = 10;
        public int SolverIterations = 1;

        private float _timeRemainder = 0f;
        private float SubstepTime = 0.020f;
        #endregion


        #region MonoBehaviour Methods
        // Start()
        private void Start()
        {
            // Get the direction our cable is going...
            var direction = (CableEnd.position - CableStart.position);

            // Reset our particles and rebuild the list...
            _particles.Clear();

            // With 10 segments this makes 11 particles; only the first and the last are pinned.
            for (int i = 0; i < CableSegments + 1; i++)
            {
                // Get the position in space that we want...
                var p = i / (float)(CableSegments + 1);

                // Set our particle to the position of our cable's starting position, adding
                // the direction times the percent...
                var newParticle = new VParticle(CableStart.position + p * direction);

                // Set if the particle is free or not...
                newParticle.Free = (i != 0 && i != CableSegments);

                // Add the particle to our list...
                _particles.Add(newParticle);
            }

            // Update the cable blueprint...
            _lineRenderer.positionCount = _particles.Count;
        }

        // Update()
        private void Update()
        {
            // Use the physics gravity...
            Vector3 gravity = Physics.gravity;


            // Override start...
            var first = _particles[0];
            // The pinned ends follow their transforms every frame; setting OldPosition too keeps
            // them from getting a velocity.
            first.Position = first.OldPosition = CableStart.position;

            var end = _particles[CableSegments];
            end.Position = end.OldPosition = CableEnd.position;

            // Calculate our normalized timestep...
            var substepTime = Mathf.Max(SubstepTime, 0.005f);
            // Leftover time carries into the next frame, so the simulation rate stays independent
            // of frame rate.
            _timeRemainder += Time.deltaTime;

            // A long frame runs several substeps, for example 0.05 s at 0.02 s gives 2 substeps
            // and leaves 0.01 s over.
            while (_timeRemainder > substepTime)
            {
                // Preform the verlet calculations
                // based on the timestep...
                PreformSubstep(substepTime, gravity);

                _timeRemainder -= substepTime;
            }
        }


        // LateUpdate()
        private void LateUpdate()
        {
            // Runs after Update, so the line shows the positions from this frame's substeps.
            for (int i = 0; i < _particles.Count; i++)
            {
                var curParticle = _particles[i];

                // ... Set our blueprint position to the particle's position...
                _lineRenderer.SetPosition(i, curParticle.Position);
            }
        }
        #endregion


        #region Verlet Methods
        // PreformSubstep()
        private void PreformSubstep(float substepTime, Vector3 gravity)
        {
            // Run our verlet integration...
            VerletIntegrate(substepTime, gravity);

            // Satisfy our constraints...
            SolveConstraints();
        }

        // VerletIntegrate()
        private void VerletIntegrate(float substepTime, Vector3 gravity)
        {
            // Uses CableSegments rather than the list count, so CableSegments must not change
            // after Start.
            var particleCount = CableSegments + 1;
            var timeSqUnits = substepTime * substepTime;

            // Loop through our particles and reset with
            // velocity and forces...
            for (int i = 0; i < particleCount; i++)
            {
                var p = _particles[i];
                if (p.Free)
                {
                    var velocity = p.Position - p.OldPosition;
                    // Position plus the last step's displacement, plus gravity times dt squared;
                    // at 0.02 s, gravity adds 0.0004 times g.
                    var stepPos = p.Position + velocity + timeSqUnits * gravity;

                    p.OldPosition = p.Position;
                    p.Position = stepPos;
                }
            }
        }

        // SolveConstraints()
        private void SolveConstraints()
        {
            // Get our expected cable width...
            var cableWidth = CableLength / CableSegments;

            // Loop through our particles 'x' times to calculate
            // their constraint with their neighboring particle...
            for (int i = 0; i < SolverIterations; i++)
            {
                // More SolverIterations make the cable stiffer and less stretchy.
                for (int j = 0; j < CableSegments; j++)
                {
                    // Get our corresponding particles...
                    var curParticle = _particles[j];
                    var nextParticle = _particles[j + 1];

                    // Solve constraints between the two particles using
                    // our line width...
                    SolveDistanceConstraint(curParticle, nextParticle, cableWidth);
                }
            }
        }


        // SolveDistanceConstraint()
        private void SolveDistanceConstraint(VParticle particleA, VParticle particleB, float distance)
        {
            // Calculate the magnitude between our particles...
            var direction = particleB.Position - particleA.Position;
            var magnitude = direction.magnitude;
            // Relative error: positive when the link is stretched; it divides by zero if the two
            // particles coincide.
            var error = (magnitude - distance) / magnitude;

            // Update both of our particles to satisfy the verlet constraint
            // if they are both free...
            if (particleA.Free && particleB.Free)
            {
                // Each free particle moves half the error, so the pair meets at the rest length.
                particleA.Position += error * 0.5f * direction;
                particleB.Position -= error * 0.5f * direction;
            }
            // Or update the first one...
            else if (particleA.Free)
            {
                // Only one side is free, so that side takes the whole correction.
                particleA.Position += error * direction;
            }
            // Or update the second one...
            else if (particleB.Free)
            {
                particleB.Position -= error * direction;
            }
        }
        #endregion
    }
}

using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// Verlet particle: velocity is implied by Position minus OldPosition, with no separate
    /// velocity field.
    /// </summary>
    public class VParticle
    {
        #region VERLET INTEGRATION PARTICLE CLASS

        // Simulating our particle in 3D space...
        public Vector3 Position;
        public Vector3 OldPosition;
        public bool Free;

        // Our constructor simply takes a 3D vector
        // and sets our positions to it...
        public VParticle(Vector3 position)
        {
            Position = position;
            // Starting with both positions equal gives the particle zero initial velocity.
            OldPosition = position;
        }
        #endregion
    }
}

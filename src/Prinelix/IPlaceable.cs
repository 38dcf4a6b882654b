using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// Contract for things the Builder can put into the world from a ghost preview.
    /// </summary>
    public interface IPlaceable
    {
        bool CanPlace { get; set; }

        /// <summary>
        /// How far from the player a placement may be made, in world units.
        /// </summary>
        float PlacingDistance { get; }

        void Place();

        /// <summary>
        /// Used by the Builder to validate if owner can place this building
        /// </summary>
        /// <returns>If true, placement of building isn't obscured by objects</returns>
        bool OwnerPlacing(Transform ghost, PrinelixRay ray, float yRotation);

        /// <summary>
        /// Used by the Builder to validate if multiplayer replicant can place this building
        /// </summary>
        /// <returns>If true, placement of building isn't obscured by objects</returns>
        bool ReplicantPlacing(Transform ghost, PrinelixRay ray, float yRotation);
    }

    /// <summary>
    /// Footprint and allowed height band for a placement; heights are world-space values.
    /// </summary>
    public interface IPlacementSettings
    {
        Vector3 Size { get; }

        float MinimumWorldHeight { get; }
        float MaximumWorldHeight { get; }
    }
}

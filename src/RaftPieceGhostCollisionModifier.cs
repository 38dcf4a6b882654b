/*
 * Reports a collision as invalid only when this object and the other collider are both on the
 * rafts construction layer.
 */
using UnityEngine;
using Prinelix;

public class RaftPieceGhostCollisionModifier : GhostCollisionModifierBase {
    public override bool ValidateCollision(Collider other) {
        if (gameObject.layer == Layers.CONSTRUCTIONS_RAFTS && other.gameObject.layer == Layers.CONSTRUCTIONS_RAFTS) {
            return false;
        }
        return true;
    }
}

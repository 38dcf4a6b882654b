/*
 * A foundation piece for steps whose placing and place overrides defer entirely to the foundation,
 * adding an attribute interface on top.
 */
using Prinelix.Networking;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Construction_STEPS : Construction_FOUNDATION, IHaveAttribute

    {
        public override bool OwnerPlacing(Transform ghost, PrinelixRay ray, float yRotation)
        {
            var result = base.OwnerPlacing(ghost, ray, yRotation);

            return result;
        }

        public override void Place()
        {
            base.Place();
        }

    }
}

/*
 * Repairs constructable objects. Each use adds a fixed number of health points to the target, lets
 * the target re-check its health, and costs the hammer one durability point, and the hammer
 * destroys itself at zero. Holding the hammer sets the owner's crafter state to 1, and releasing
 * it sets the state to 0.
 */
using Prinelix.Events;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using static Prinelix.PlayerSkills;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class ConstructionObject_HAMMER : ConstructionObject
    {
        [SerializeField] private float  HealthPointsToAdd;  // Healthpoints to add per hit


        public override void Hold(bool holding)
        {
            // The crafter state is set before base.Hold runs.
            Owner.Crafter.State = (CrafterState)(holding ? 1 : 0);
            
            base.Hold(holding);
        }

        public override void UseOnObject (IBase obj)
        {
            base.UseOnObject(obj);

            IConstructable targetObject = obj as IConstructable;
            if (targetObject.IsNullOrDestroyed())
                return;

            // Experience is granted only when the target was below maximum health before this hit.
            if (!targetObject.HasMaxHealth() && !Owner.IsNullOrDestroyed())
            {
                EventManager.RaiseEvent(new ExperienceEvent(Owner.Id, PlayerSkills.Skills.PHYSICAL, ExpSource.HAMMER_HIT));
            }

            // Add healthpoints to the targeted object
            targetObject.HealthPoints += HealthPointsToAdd;
            targetObject.CheckHealth();

            // Decrease durability points of the hammer
            DurabilityPoints--;

            // For example, at durability 1 one more use brings it to 0 and the hammer is
            // destroyed.
            if (DurabilityPoints <= 0.0f)
            {
                Destroy();
            }
        }
    }
}

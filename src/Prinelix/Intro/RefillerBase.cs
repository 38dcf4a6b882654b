/*
 * An abstract ScriptableObject whose subclasses supply the prompt for a target and object, and
 * carry out the refill.
 */
using UnityEngine;

namespace Prinelix.Intro
{
    public abstract class RefillerBase : ScriptableObject
    {
        public abstract string GetInteractionDescription(IHaveFuel fuelable, IBase obj);
        public abstract bool DoRefill(RefillArgs args);
    }
}

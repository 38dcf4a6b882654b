/*
 * Base for components that display a player status effect driven by a float value.
 */
using UnityEngine;

namespace Prinelix
{
    public abstract class PlayerStatusEffectViewBase : MonoBehaviour
    {
        public abstract void DoEffect(float value);
    }
}

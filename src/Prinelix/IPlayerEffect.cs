/*
 * Contract for an effect on a player, identified only by its name.
 */
using UnityEngine;

namespace Prinelix
{
    public interface IPlayerEffect
    {
        string Name { get; }
    }
}

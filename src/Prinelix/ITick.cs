/*
 * Contract for objects with a Tick method and an Active flag.
 */
using UnityEngine;

namespace Prinelix
{
    public interface ITick
    {
        bool Active { get; }
        void Tick();
    }
}

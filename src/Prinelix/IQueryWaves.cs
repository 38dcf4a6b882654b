/*
 * Contract for objects that query Ceto waves and are told when in or out of range.
 */
using Ceto;
using System.Collections.Generic;

namespace Prinelix
{
    public interface IQueryWaves
    {
        bool Active { get; }

        IEnumerable<WaveQuery> WaveQueries { get; }

        void InRange();
        void OutOfRange();
    }
}

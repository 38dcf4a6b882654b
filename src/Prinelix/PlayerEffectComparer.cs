/*
 * Gives collections the same name-only equality as PlayerEffect's operators, with hashes taken
 * from Name, so effects that share a name count as duplicates.
 */
using System.Collections.Generic;

namespace Prinelix
{
    public class PlayerEffectComparer : IEqualityComparer<PlayerEffect>
    {
        public bool Equals(PlayerEffect a, PlayerEffect b)
        {
            return a?.Name == b?.Name;
        }

        public int GetHashCode(PlayerEffect obj)
        {
            return obj.Name.GetHashCode();
        }
    }
}

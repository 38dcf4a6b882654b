/*
 * Holds a list of status effect strings for a player death event.
 */
using System.Collections.Generic;
using Prinelix.Serialization.Json;

namespace Prinelix
{
    public class PlayerDeathEventData
    {
        public IList<string> StatusEffects { get; set; }
    }
}

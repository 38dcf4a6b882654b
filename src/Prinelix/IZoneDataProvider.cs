/*
 * Supplies zone data as a JSON object for a given Zone.
 */
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix
{
    public interface IZoneDataProvider
    {
        JObject GetZoneData(Zone zone);
    }
}

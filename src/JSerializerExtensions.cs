/*
 * Saves and restores a GameObject's own active flag (activeSelf, not whether its parents are
 * active) as a one-field JSON object, applied back through SetActive.
 */
using Prinelix.Serialization.Json;
using UnityEngine;


public static class JSerializerExtensions
{
    public static JObject SerializeGameObject(GameObject go)
    {
        var data = new JObject();
        data.AddField("active", JSerializer.Serialize(go.activeSelf));
        return data;
    }

    public static void DeserializeGameObject(JObject data, GameObject instance)
    {
        var active = data.GetField("active").GetValue<bool>();
        instance.SetActive(active);
    }
}

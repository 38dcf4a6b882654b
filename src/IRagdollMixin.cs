using System;
using Prinelix;
using Prinelix.Serialization.Json;
using Prinelix.Serialization.Json.Converters;
using Prinelix.Utilities;

using Debug = UnityEngine.Debug;

public interface IRagdoll : IBase, ISaveablePrefab
{
    RagdollChild[] RagdollChildren { get; }
}

/// <summary>
/// Saves and loads ragdoll limb state by index, one child entry per RagdollChild, in array order.
/// </summary>
public static class IRagdollMixins
{
    public static JObject SaveRagdoll(this IRagdoll ragdoll)
    {
        JObject data = new JObject();

        // Saved order must match RagdollChildren order, because loading pairs entries by index.
        for (int i = 0; i < ragdoll.RagdollChildren.Length; i++)
        {
            JObject childData = ragdoll.RagdollChildren[i].Rigidbody.Serialize();
            data.Add(childData);
        }

        return data;
    }

    public static void LoadRagdoll(this IRagdoll ragdoll, JObject ragdollData)
    {
        // Any failure that is not a transform deserialize error, such as fewer saved entries than
        // children, destroys the whole object rather than leaving it half posed.
        try
        {
            for (int i = 0; i < ragdoll.RagdollChildren.Length; i++)
            {
                JObject childData = ragdollData.Children[i];
                RagdollChild child = ragdoll.RagdollChildren[i];

                // Sometimes the joints can be shaken loose such that the transform component fails to serialize.
                // The resulting data will be saved as something like "p0 " instead of a vector3. 
                // As a failsafe, if the transform component fails to deserialize we try to load the rigidbody component.
                try
                {
                    childData.DeserializeInto(child.transform);
                }
                catch (JSerializerException)
                {
                    Debug.Log("IRagdollMixins::LoadRagdoll:: Couldn't load transform, trying rigidbody...");
                    childData.DeserializeInto(child.Rigidbody);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("IRagdollMixins::LoadRagdoll:: Error loading ragdoll. Object has now been destroyed. \n\n" +
                           "Name: " + ragdoll.gameObject.name + 
                           "\nReference Id: " + ragdoll.ReferenceId + 
                           "\nMessage: " + e);

            ragdoll.gameObject.Destroy();
        }
    }
}

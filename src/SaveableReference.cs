/*
 * Gives a saveable a MiniGuid reference id, created on first read, and saves the object name and
 * that id as strings in a new JObject; Load reads nothing back.
 */
using Prinelix.Serialization;
using UnityEngine;
using NSpecify;
using Prinelix.Serialization.Json;
using Prinelix;
using Renmelia;

public abstract class SaveableReference : Saveable, ISaveableReference
{
    private MiniGuid _referenceId;
    public MiniGuid ReferenceId
    {
        get
        {
            // A default id is replaced by a new one, so setting the id to default makes the next
            // read generate a fresh one.
            if (_referenceId.IsDefault()) _referenceId = MiniGuid.New();
            return _referenceId;
        }
        set { _referenceId = value; }
    }

    public override JObject Save()
    {
        var jo = new JObject();
        jo.AddField("name", Prinelix.Serialization.Json.SerializationUtilities.SerializeString(gameObject.name));
        jo.AddField("reference", Prinelix.Serialization.Json.SerializationUtilities.SerializeString(ReferenceId.ToString()));
        return jo;
    }

    public override void Load(JObject data)
    {
        
    }
}

/*
 * Turns Unity components into JSON objects and back, one serializer class per component type, each
 * tagged with ComponentSerializerFor to name the type it handles. ComponentSerializer<T> adapts
 * the untyped IComponentSerializer calls by casting the Component to T and passing it to the typed
 * Save or Load. Save builds a new JObject from the live component, while Load writes values into
 * an existing instance rather than creating one. Nested Unity structs go through JSerializer, and
 * the Rigidbody loader applies different values when the game runs as a client.
 */
using System;
using Prinelix;
using Prinelix.Serialization.Json;
using Renmelia;
using UnityEngine;
using Debug = UnityEngine.Debug;

[AttributeUsage(AttributeTargets.Class)]
public class ComponentSerializerFor : Attribute
{
    /// <summary>
    /// The component type this class is declared for; nothing here checks that it matches the
    /// class's generic T.
    /// </summary>
    internal readonly Type type;

    public ComponentSerializerFor(Type type)
    {
        this.type = type;
    }
}

public abstract class ComponentSerializer<T> : IComponentSerializer where T : Component
{
    public abstract JObject Save(T instance);

    public abstract void Load(JObject data, T instance);

    /// <summary>
    /// The cast throws InvalidCastException when the component is not a T, so each component must
    /// be paired with the serializer registered for its type.
    /// </summary>
    public JObject Serialize(Component component)
    {
        return Save((T) component);
    }

    public void Deserialize(JObject data, Component instance)
    {
        Load(data, (T) instance);
    }
}

[ComponentSerializerFor(typeof(Transform))]
public class TransformSerializer : ComponentSerializer<Transform>
{
    public override JObject Save(Transform instance)
    {
        // Local, parent-relative values are stored, so a reload restores the transform relative to
        // whatever parent it has at that time.
        return new JObject(transform =>
        {
            transform.AddField("localPosition", JSerializer.Serialize(instance.localPosition));
            transform.AddField("localRotation", JSerializer.Serialize(instance.localRotation));
            transform.AddField("localScale", JSerializer.Serialize(instance.localScale.Truncate()));
        });
    }

    public override void Load(JObject data, Transform instance)
    {
        instance.localPosition = data.GetField("localPosition").Deserialize<Vector3>();
        instance.localRotation = data.GetField("localRotation").Deserialize<Quaternion>();
        instance.localScale = data.GetField("localScale").Deserialize<Vector3>().Truncate();
    }
}

/// <summary>
/// A collider's two switches, which picking an object up, holding and dropping it change (InteractiveObject saves its
/// colliders with these).
/// </summary>
public abstract class ColliderSerializer<T> : ComponentSerializer<T> where T : Collider
{
    /// <summary>
    /// Only the two switches are stored; shape settings such as box size or sphere radius are not
    /// written, so Load leaves them as they already are on the instance.
    /// </summary>
    public override JObject Save(T instance)
    {
        return new JObject(collider =>
        {
            collider.AddField("enabled", JSerializer.Serialize(instance.enabled));
            collider.AddField("isTrigger", JSerializer.Serialize(instance.isTrigger));
        });
    }

    public override void Load(JObject data, T instance)
    {
        instance.enabled = data.GetField("enabled").GetValue<bool>();
        instance.isTrigger = data.GetField("isTrigger").GetValue<bool>();
    }
}

/// <summary>
/// This empty subclass, like the sphere one below, closes the generic over a concrete collider type
/// so the attribute can name it; all behaviour comes from ColliderSerializer.
/// </summary>
[ComponentSerializerFor(typeof(BoxCollider))]
public class BoxColliderSerializer : ColliderSerializer<BoxCollider>
{
}

[ComponentSerializerFor(typeof(SphereCollider))]
public class SphereColliderSerializer : ColliderSerializer<SphereCollider>
{
}

[ComponentSerializerFor(typeof(Rigidbody))]
public class RigidbodySerializer : ComponentSerializer<Rigidbody>
{
    /// <summary>
    /// Both the kinematic state and the current velocities are captured, so a body saved in motion
    /// can keep moving after a load.
    /// </summary>
    public override JObject Save(Rigidbody instance)
    {
        return new JObject(rigidbody =>
        {
            rigidbody.AddField("isKinematic", JSerializer.Serialize(instance.isKinematic));
            rigidbody.AddField("useGravity", JSerializer.Serialize(instance.useGravity));
			
            rigidbody.AddField("position", JSerializer.Serialize(instance.position));
            rigidbody.AddField("rotation", JSerializer.Serialize(instance.rotation));

            rigidbody.AddField("velocity", JSerializer.Serialize(instance.velocity));
            rigidbody.AddField("angularVelocity", JSerializer.Serialize(instance.angularVelocity));

            rigidbody.AddField("mass", JSerializer.Serialize(instance.mass));
            rigidbody.AddField("drag", JSerializer.Serialize(instance.drag));
            rigidbody.AddField("angularDrag", JSerializer.Serialize(instance.angularDrag));

            rigidbody.AddField("freezeRotation", JSerializer.Serialize(instance.freezeRotation));
            rigidbody.AddField("constraints", JSerializer.Serialize(instance.constraints));

            rigidbody.AddField("interpolation", JSerializer.Serialize(instance.interpolation));
            rigidbody.AddField("detectCollisions", JSerializer.Serialize(instance.detectCollisions));
            rigidbody.AddField("collisionDetectionMode", JSerializer.Serialize(instance.collisionDetectionMode));
        });
    }

    public override void Load(JObject data, Rigidbody instance)
    {
        // The non-short-circuit | still reads the saved field, but on a client the body is forced
        // kinematic whatever was saved; for example, a saved false on a client gives true.
        instance.isKinematic = Game.Mode.IsClient() | data.GetField("isKinematic").Deserialize<bool>();
        instance.useGravity = data.GetField("useGravity").GetValue<bool>();

        instance.position = data.GetField("position").Deserialize<Vector3>();
        instance.rotation = data.GetField("rotation").Deserialize<Quaternion>();

        // Velocities are applied only to non-kinematic bodies, so isKinematic must be assigned
        // before this check; on a client this branch never runs and the saved velocities are
        // dropped.
        if (!instance.isKinematic)
        {
            instance.velocity = data.GetField("velocity").Deserialize<Vector3>();
            instance.angularVelocity = data.GetField("angularVelocity").Deserialize<Vector3>();
        }

        instance.mass = data.GetField("mass").GetValue<float>();
        instance.drag = data.GetField("drag").GetValue<float>();
        instance.angularDrag = data.GetField("angularDrag").GetValue<float>();

        instance.freezeRotation = data.GetField("freezeRotation").GetValue<bool>();
        instance.detectCollisions = data.GetField("detectCollisions").GetValue<bool>();

        instance.constraints = data.GetField("constraints").Deserialize<RigidbodyConstraints>();
        instance.collisionDetectionMode = data.GetField("collisionDetectionMode").Deserialize<CollisionDetectionMode>();
        instance.interpolation = data.GetField("interpolation").Deserialize<RigidbodyInterpolation>();
    }
}

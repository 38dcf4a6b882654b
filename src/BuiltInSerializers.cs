/*
 * Converts plain value types (Unity vectors, quaternions, bounds and DateTime) to JSON objects and
 * back. Serializer<T> adapts the untyped ISerializer interface: Serialize casts the object to T
 * for the typed Save, and Deserialize boxes the value that Load builds from scratch. Each Save
 * writes named fields, and each Load reads the same names back.
 */
using System;
using System.Globalization;
using Prinelix;
using Prinelix.Serialization.Json;
using UnityEngine;

/// <summary>
/// AllowMultiple lets one serializer class be registered for several types.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class CustomSerializerFor : Attribute
{
    internal readonly Type type;

    public CustomSerializerFor(Type type)
    {
        this.type = type;
    }
}

public abstract class Serializer<T> : ISerializer
{
    public abstract JObject Save(T instance);
    public abstract T Load(JObject data);

    /// <summary>
    /// An object that is not a T throws InvalidCastException, and null throws
    /// NullReferenceException when T is a value type such as Vector3.
    /// </summary>
    public JObject Serialize(object instance)
    {
        return Save((T) instance);
    }

    public object Deserialize(JObject data)
    {
        return Load(data);
    }
}

[CustomSerializerFor(typeof(Vector2))]
public class Vector2Serializer : Serializer<Vector2>
{
    public override JObject Save(Vector2 instance)
    {
        return new JObject(vector2 =>
        {
            // Components are added directly as floats rather than through JSerializer, so each
            // vector becomes a flat object of x and y (x, y, z for Vector3).
            vector2.AddField("x", instance.x);
            vector2.AddField("y", instance.y);
        });
    }

    public override Vector2 Load(JObject data)
    {
        return new Vector2(
            data.GetField("x").GetValue<float>(),
            data.GetField("y").GetValue<float>()
        );
    }
}

[CustomSerializerFor(typeof(Vector3))]
public class Vector3Serializer : Serializer<Vector3>
{
    public override JObject Save(Vector3 instance)
    {
        return new JObject(vector3 =>
        {
            vector3.AddField("x", instance.x);
            vector3.AddField("y", instance.y);
            vector3.AddField("z", instance.z);
        });
    }

    public override Vector3 Load(JObject data)
    {
        return new Vector3(
            data.GetField("x").GetValue<float>(),
            data.GetField("y").GetValue<float>(),
            data.GetField("z").GetValue<float>()
        );
    }
}

[CustomSerializerFor(typeof(Vector4))]
public class Vector4Serializer : Serializer<Vector4>
{
    public override JObject Save(Vector4 instance)
    {
        return new JObject(vector4 =>
        {
            vector4.AddField("x", instance.x);
            vector4.AddField("y", instance.y);
            vector4.AddField("z", instance.z);
            vector4.AddField("w", instance.w);
        });
    }

    public override Vector4 Load(JObject data)
    {
        // Vector4 and Quaternion read through the indexer rather than GetField, so the keys must
        // match the lower-case names that Save wrote.
        return new Vector4(
            data["x"].GetValue<float>(),
            data["y"].GetValue<float>(),
            data["z"].GetValue<float>(),
            data["w"].GetValue<float>()
        );
    }
}

[CustomSerializerFor(typeof(Quaternion))]
public class QuaternionSerializer : Serializer<Quaternion>
{
    public override JObject Save(Quaternion instance)
    {
        // The raw x, y, z and w are stored rather than Euler angles, so the rotation round-trips
        // without conversion.
        return new JObject(quaternion =>
        {
            quaternion.AddField("x", instance.x);
            quaternion.AddField("y", instance.y);
            quaternion.AddField("z", instance.z);
            quaternion.AddField("w", instance.w);
        });
    }

    public override Quaternion Load(JObject data)
    {
        return new Quaternion(
            data["x"].GetValue<float>(),
            data["y"].GetValue<float>(),
            data["z"].GetValue<float>(),
            data["w"].GetValue<float>()
        );
    }
}

[CustomSerializerFor(typeof(Bounds))]
public class BoundsSerializer : Serializer<Bounds>
{
    public override JObject Save(Bounds instance)
    {
        return new JObject(bounds =>
        {
            // min, max and size follow from center and extents. For example, center (0,0,0) with
            // extents (1,1,1) writes min (-1,-1,-1), max (1,1,1) and size (2,2,2).
            bounds.AddField("center", JSerializer.Serialize(instance.center));
            bounds.AddField("extents", JSerializer.Serialize(instance.extents));
            bounds.AddField("min", JSerializer.Serialize(instance.min));
            bounds.AddField("max", JSerializer.Serialize(instance.max));
            bounds.AddField("size", JSerializer.Serialize(instance.size));
        });
    }

    public override Bounds Load(JObject data)
    {
        return new Bounds();
    }
}

[CustomSerializerFor(typeof(DateTime))]
public class DateTimeSerializer : Serializer<DateTime>
{
    public override JObject Save(DateTime instance)
    {
        return new JObject(dateTime =>
        {
            // Only whole seconds are stored; the milliseconds and the DateTime kind are not
            // written.
            dateTime.AddField("Year", instance.Year);
            dateTime.AddField("Month", instance.Month);
            dateTime.AddField("Day", instance.Day);
            
            dateTime.AddField("Hour", instance.Hour);
            dateTime.AddField("Minute", instance.Minute);
            dateTime.AddField("Second", instance.Second);
        });
    }

    public override DateTime Load(JObject data)
    {
        // Millisecond is fixed at 0 and the invariant culture's Gregorian calendar is used, so a
        // stored field out of range for it, such as Month 13, makes the constructor throw.
        return new DateTime(
            data["Year"].GetValue<int>(),
            data["Month"].GetValue<int>(),
            data["Day"].GetValue<int>(),
            data["Hour"].GetValue<int>(),
            data["Minute"].GetValue<int>(),
            data["Second"].GetValue<int>(), 
            0,
            CultureInfo.InvariantCulture.Calendar
        );
    }
}

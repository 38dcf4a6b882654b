// Stand-in for Odin Inspector and Serializer (namespaces Sirenix.*): the serialized bases as plain Unity bases, and the OdinSerialize marker.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedMonoBehaviour : MonoBehaviour
    {
    }

    public abstract class SerializedScriptableObject : ScriptableObject
    {
    }
}

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class OdinSerializeAttribute : Attribute
    {
    }
}

namespace Sirenix.Utilities
{
    // The callers name this namespace but call none of its members; the class keeps the namespace declared.
    public static class StringExtensions
    {
    }
}

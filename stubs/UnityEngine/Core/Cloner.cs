// Stand-in for UnityEngine: what Object.Instantiate does — a copy of the object (with its components and children),
// whose serialized fields are copied as the engine's serializer would and whose references into the copied hierarchy point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 10;

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.m_GameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (src == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyObject(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) EngineLoop.ScriptableObjectCreated(so);
                return copy;
            }
            GameObject clone;
            EngineLoop.BeginDefer();
            try
            {
                clone = CloneTree(src, map);
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component c && !(pair.Key is Transform && pair.Key.GetType() == typeof(Transform))) CopyObject(c, (Component)pair.Value, map);
                clone.m_Name = src.m_Name + "(Clone)";
                Transform t = clone.m_Transform, st = src.m_Transform;
                if (pos.HasValue)
                {
                    if (parent != null) t.SetParent(parent, false);
                    t.position = pos.Value; t.rotation = rot.Value;
                }
                else if (parent != null)
                {
                    if (worldStays) { t.m_LocalPosition = st.position; t.m_LocalRotation = st.rotation; t.m_LocalScale = st.lossyScale; }
                    t.SetParent(parent, worldStays);
                }
                else { t.m_LocalPosition = st.position; t.m_LocalRotation = st.rotation; }
                EngineLoop.Activate(clone);
            }
            finally { EngineLoop.EndDefer(); }
            return original is Component ? (Object)map[original] : clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.m_Name);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.layer = src.layer; go.tag = src.tag; go.isStatic = src.isStatic; go.hideFlags = src.hideFlags;
            map[src] = go;
            foreach (Component c in src.m_Components)
            {
                if (c.m_Destroyed) continue;
                if (c is Transform st)
                {
                    Transform t = st.GetType() == typeof(Transform) ? go.m_Transform : (Transform)go.AddComponent(st.GetType());
                    t.m_LocalPosition = st.m_LocalPosition; t.m_LocalRotation = st.m_LocalRotation; t.m_LocalScale = st.m_LocalScale;
                    map[st] = t;
                    continue;
                }
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                go.AttachComponent(nc);
                map[c] = nc;
            }
            foreach (Transform ch in src.m_Transform.m_Children)
            {
                GameObject cc = CloneTree(ch.m_GameObject, map);
                cc.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cc.m_Transform);
            }
            return go;
        }

        // Built-in stand-in components (namespaces UnityEngine*, TMPro) keep all their state; the game's classes keep what the serializer keeps.
        static bool IsBuiltIn(Type t) => t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace.StartsWith("TMPro"));

        static void CopyObject(object src, object dst, Dictionary<object, object> map)
        {
            (src as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            bool builtIn = src is Object && IsBuiltIn(src.GetType());
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform)) break;
                bool all = builtIn && IsBuiltIn(t);
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsLiteral || f.IsDefined(typeof(CompilerGeneratedAttribute)) && !all) continue;
                    if (all) { f.SetValue(dst, Shallow(f.GetValue(src), map)); continue; }
                    // Odin's serialized bases also keep the fields of interface or abstract type (or arrays of them): a component of the copy, or a plain object by value.
                    if (!IsSerialized(f)) { if (Odin(src) && (f.FieldType.IsInterface || (f.FieldType.GetElementType() ?? f.FieldType).IsAbstract) && f.GetValue(src) is object v && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))) f.SetValue(dst, v is Object o ? Remap(o, map) : Copy(v, v.GetType(), map, 0)); continue; }
                    f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, 0));
                }
            }
            (dst as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true) && !HasAttribute(f, "OdinSerializeAttribute")) return false;
            return IsSerializableType(f.FieldType, 0);
        }
        static bool Odin(object o) { for (Type t = o.GetType(); t != null; t = t.BaseType) if (t.Name == "SerializedMonoBehaviour") return true; return false; }
        static bool HasAttribute(FieldInfo f, string name) { foreach (object a in f.GetCustomAttributes(true)) if (a.GetType().Name == name) return true; return false; }

        static bool IsSerializableType(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && depth == 0 && IsSerializableType(t.GetElementType(), 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return depth == 0 && IsSerializableType(t.GetGenericArguments()[0], 1);
            if (t.IsValueType) return IsBuiltIn(t) || (t.Attributes & TypeAttributes.Serializable) != 0;
            return !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && (t.Attributes & TypeAttributes.Serializable) != 0 && !(t.IsGenericType && t.Namespace != null && t.Namespace.StartsWith("System"));
        }

        static object Remap(object v, Dictionary<object, object> map) => v is Object o && map.TryGetValue(o, out object m) ? m : v;

        // All fields of a built-in value: arrays and lists are new copies, references into the copied hierarchy are remapped.
        static object Shallow(object v, Dictionary<object, object> map)
        {
            if (v is Array a) { var na = (Array)a.Clone(); if (!a.GetType().GetElementType().IsValueType) for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map), i); return na; }
            if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            { var nl = (IList)Activator.CreateInstance(v.GetType()); foreach (object e in l) nl.Add(Remap(e, map)); return nl; }
            return Remap(v, map);
        }
        static object CopyBuiltIn(object v, Dictionary<object, object> map)
        {
            object copy = Create(v.GetType());
            for (Type t = v.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields)) if (!f.IsLiteral) f.SetValue(copy, Shallow(f.GetValue(v), map));
            return copy;
        }

        static object Copy(object v, Type type, Dictionary<object, object> map, int depth)
        {
            if (type == typeof(string)) return v ?? "";
            if (typeof(Object).IsAssignableFrom(type)) return Remap(v, map);
            if (type.IsPrimitive || type.IsEnum || typeof(Delegate).IsAssignableFrom(type)) return v;
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                var src = v as Array;
                var na = Array.CreateInstance(et, src?.Length ?? 0);
                for (int i = 0; i < na.Length; i++) na.SetValue(Copy(src.GetValue(i), et, map, depth + 1), i);
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = type.GetGenericArguments()[0];
                var nl = (IList)Activator.CreateInstance(type);
                if (v is IList src) foreach (object e in src) nl.Add(Copy(e, et, map, depth + 1));
                return nl;
            }
            if (depth >= MaxDepth) return type.IsValueType ? v : null;
            if (type.IsValueType && IsBuiltIn(type)) return v;
            if (v != null && IsBuiltIn(v.GetType())) return CopyBuiltIn(v, map);
            Type actual = type.IsValueType || v == null ? type : v.GetType();
            if (!type.IsValueType && v == null && (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)) return null;
            if (v == null) v = Create(actual);   // the serializer never leaves a serializable class field null
            object copy = type.IsValueType ? v : Create(actual);
            if (copy == null || v == null) return null;
            (v as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            for (Type t = actual; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (!f.IsLiteral && IsSerialized(f)) f.SetValue(copy, Copy(f.GetValue(v), f.FieldType, map, depth + 1));
            (copy as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return copy;
        }
        static object Create(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }
    }
}

// The start: what a scene file holds. Gives a component the objects its [SerializeField] references point at.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Fills the empty [SerializeField] references of a component as the scene would: a GameObject field gets a child
    /// object of that name, a component field gets a child object with that component (a concrete type of the game's for
    /// an abstract type or an interface), and a presenter, manager or controller already in the scene is referenced, not
    /// made again. Art and sound fields get blank placeholders.
    /// </summary>
    public static class SceneWiring
    {
        const int MaxDepth = 6;
        static readonly Assembly Game = typeof(Prinelix.Singleton<>).Assembly;
        static readonly Dictionary<Type, Type> Concrete = new Dictionary<Type, Type>();

        public static GameObject Create(string name, Transform parent, params Type[] components)
        {
            GameObject go = null;
            // As a scene load does: the references are set before Awake and OnEnable run.
            EngineLoop.Build(() =>
            {
                go = new GameObject(name);
                if (parent != null) go.transform.SetParent(parent, false);
                foreach (Type t in components) Wire(go.AddComponent(t), 0);
            });
            return go;
        }

        public static T Add<T>(GameObject go) where T : Component
        {
            T c = null;
            EngineLoop.Build(() => { c = go.AddComponent<T>(); Wire(c, 0); });
            return c;
        }

        public static void Wire(Component component, int depth)
        {
            if (component == null || depth > MaxDepth) return;
            // A view adapter of a UI component (LabelViewAdapterBase<TextMeshProUGUI>) finds it on its own object.
            for (Type t = component.GetType(); t != null && !EngineType(t); t = t.BaseType)
                if (t.IsGenericType)
                    foreach (Type a in t.GetGenericArguments())
                        if (typeof(Component).IsAssignableFrom(a) && !a.IsAbstract && component.GetComponent(a) == null)
                            component.gameObject.AddComponent(a);
            WireFields(component, component, depth);
        }

        static void WireFields(object target, Component owner, int depth)
        {
            for (Type t = target.GetType(); t != null && !EngineType(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (f.IsInitOnly || f.IsLiteral || f.GetValue(target) != null && !(f.GetValue(target) is Object o && o == null)) continue;
                    object value = Make(f.FieldType, Name(f.Name), owner, depth);
                    if (value != null) f.SetValue(target, value);
                }
            }
        }

        /// <summary>A plain class the scene file holds by value: [Serializable] with a parameterless constructor, in the game's code.</summary>
        static bool Serialized(Type t) =>
            t.IsClass && t.IsSerializable && t.GetConstructor(Type.EmptyTypes) != null && !EngineType(t) && t.Assembly == Game && !typeof(Delegate).IsAssignableFrom(t);

        /// <summary>What an interface field of a SerializedMonoBehaviour may hold: a class of the game's made with no arguments.</summary>
        static bool Plain(Type t) =>
            t.IsClass && t.GetConstructor(Type.EmptyTypes) != null && !EngineType(t) && t.Assembly == Game && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);

        static bool EngineType(Type t) =>
            t == typeof(object) || t.Namespace != null && (t.Namespace == "UnityEngine" || t.Namespace.StartsWith("UnityEngine.") || t.Namespace == "TMPro");

        static string Name(string field)
        {
            string n = field.TrimStart('_');
            if (n.StartsWith("m_")) n = n.Substring(2);
            return n.Length == 0 ? field : char.ToUpperInvariant(n[0]) + n.Substring(1);
        }

        static object Make(Type type, string name, Component owner, int depth)
        {
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type == typeof(GameObject))
                return Child(owner, name).gameObject;
            if (type == typeof(Transform) || type == typeof(RectTransform))
                return type == typeof(RectTransform) ? Child(owner, name).gameObject.AddComponent<RectTransform>() : Child(owner, name);
            if (type == typeof(AudioClip)) return AudioClip.Create(name, 1, 1, 44100, false);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(1, 1) { name = name };
            if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            if (type == typeof(Material)) return new Material((Shader)null) { name = name };
            Type concrete = ConcreteOf(type);
            if (concrete == null) return null;
            if (Shared(concrete))
            {
                var existing = Object.FindObjectOfType(concrete, true);
                if (existing != null) return existing;
            }
            if (!typeof(Component).IsAssignableFrom(concrete))
            {
                // An asset (a mixer, a settings object) or a plain serialized class (a clips player): a blank one.
                if (typeof(ScriptableObject).IsAssignableFrom(concrete)) return ScriptableObject.CreateInstance(concrete);
                if (concrete.GetConstructor(Type.EmptyTypes) == null || concrete.IsGenericTypeDefinition) return null;
                object plain = Activator.CreateInstance(concrete);
                if (!typeof(Object).IsAssignableFrom(concrete)) WireFields(plain, owner, depth + 1);
                return plain;
            }
            Transform child = Child(owner, name);
            Component c = child.gameObject.GetComponent(concrete) ?? child.gameObject.AddComponent(concrete);
            Wire(c, depth + 1);
            return c;
        }

        static Transform Child(Component owner, string name)
        {
            Transform found = owner.transform.Find(name);
            if (found != null) return found;
            var go = new GameObject(name);
            go.transform.SetParent(owner.transform, false);
            return go.transform;
        }

        /// <summary>Presenters, managers, controllers and singletons stand once in a scene and are referenced from many places.</summary>
        static bool Shared(Type t) =>
            t.Name.EndsWith("Presenter") || t.Name.EndsWith("Manager") || t.Name.EndsWith("Controller") || t.Name.EndsWith("Provider")
            || IsSingleton(t);

        static bool IsSingleton(Type t)
        {
            for (Type b = t.BaseType; b != null; b = b.BaseType)
                if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(Prinelix.Singleton<>)) return true;
            return false;
        }

        /// <summary>The type a field of this type gets: itself if it can be made, else the game's one implementation of it
        /// (the engine-UI view, prefixed U or TMP, is taken before a Null one).</summary>
        static Type ConcreteOf(Type type)
        {
            if (!type.IsAbstract && !type.IsInterface) return typeof(Object).IsAssignableFrom(type) || Serialized(type) ? type : null;
            if (Concrete.TryGetValue(type, out Type c)) return c;
            c = Game.GetTypes()
                .Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition && type.IsAssignableFrom(t) && (typeof(Component).IsAssignableFrom(t) || Plain(t)))
                .OrderBy(t => typeof(Component).IsAssignableFrom(t) ? 0 : 1).ThenBy(t => t.Name.StartsWith("TMP") ? 0 : t.Name.StartsWith("U") ? 1 : t.Name.StartsWith("Null") ? 3 : 2)
                .ThenBy(t => t.Name.Length)
                .FirstOrDefault();
            Concrete[type] = c;
            return c;
        }
    }
}

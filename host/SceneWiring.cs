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
                go = parent is RectTransform || components.Any(Ui) ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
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
            if (component == null) return;
            // A view adapter of a UI component (LabelViewAdapterBase<TextMeshProUGUI>) finds it on its own object.
            for (Type t = component.GetType(); t != null && !EngineType(t); t = t.BaseType)
                if (t.IsGenericType)
                    foreach (Type a in t.GetGenericArguments())
                        if (typeof(Component).IsAssignableFrom(a) && EngineType(a) && !a.IsAbstract && component.GetComponent(a) == null)
                            component.gameObject.AddComponent(a);
            if (depth > MaxDepth) return;
            WireFields(component, component.transform, depth);
            // The placed objects stand in the order Place names them (the first button of a group is the one selected first).
            foreach (var (type, fields) in Order)
                if (type.IsInstanceOfType(component))
                    foreach (string field in fields)
                        ObjectOf(Field(component.GetType(), field)?.GetValue(component))?.transform.SetAsLastSibling();
            foreach (string field in ClosedFields(component.GetType()))
                ObjectOf(Field(component.GetType(), field)?.GetValue(component))?.SetActive(false);
        }

        /// <summary>The scene object a field's value stands on (a GameObject, or a component's), else null.</summary>
        internal static GameObject ObjectOf(object value) => value is GameObject go && go != null ? go : value is Component c && c != null ? c.gameObject
            : value is Prinelix.UI.TransformViewAdapter v && v.Transform != null ? v.Transform.gameObject : null;

        /// <summary>Reads a [SerializeField] of a component (an object the scene builder adds to).</summary>
        public static T Get<T>(Component component, string field) => (T)Field(component.GetType(), field).GetValue(component);

        /// <summary>Sets a [SerializeField] of a component (or of a value it holds) to a value the scene holds (an array of objects, a number).</summary>
        public static void Set(object component, string field, object value) => Field(component.GetType(), field).SetValue(component, value);

        /// <summary>An event calling these objects' methods, as its scene file sets them.</summary>
        public static T Calls<T>(T e, params (Object target, string method)[] calls) where T : UnityEngine.Events.UnityEventBase
        {
            Set(e, "m_Targets", calls.Select(call => call.target).ToList());
            Set(e, "m_MethodNames", calls.Select(call => call.method).ToList());
            return e;
        }

        /// <summary>Where the scene file puts the objects of these fields of a component: under the object of its container
        /// field (a menu's buttons under its control group), not under the component's own object.</summary>
        public static void Place(Type component, string container, params string[] fields)
        {
            foreach (string f in fields) Containers[(component, f)] = container;
            Order.Add((component, fields));
        }

        /// <summary>A view whose Show and Hide switch its root object: every other object of the view goes under the root,
        /// and the root is inactive while the view is closed.</summary>
        public static void Root(Type view, string root)
        {
            var fields = new List<string>();
            for (Type t = view; t != null && !EngineType(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (f.Name != root && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)
                        && (typeof(Object).IsAssignableFrom(f.FieldType) || f.FieldType.IsInterface || f.FieldType == typeof(Prinelix.UI.TransformViewAdapter)))
                        fields.Add(f.Name);
            Place(view, root, fields.ToArray());
            Closed(view, root);
        }

        /// <summary>Objects of these fields the scene file holds inactive (a menu that is closed until it is shown).</summary>
        public static void Closed(Type component, params string[] fields)
        {
            if (!Inactive.TryGetValue(component, out var list)) Inactive[component] = list = new List<string>();
            list.AddRange(fields);
        }

        static readonly Dictionary<(Type, string), string> Containers = new Dictionary<(Type, string), string>();
        static readonly Dictionary<Type, List<string>> Inactive = new Dictionary<Type, List<string>>();
        static readonly List<(Type component, string[] fields)> Order = new List<(Type, string[])>();

        static IEnumerable<string> ClosedFields(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (Inactive.TryGetValue(t, out var list)) foreach (string f in list) yield return f;
        }

        static FieldInfo Field(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            return null;
        }

        static void WireFields(object target, Transform parent, int depth)
        {
            for (Type t = target.GetType(); t != null && !EngineType(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (f.IsInitOnly || f.IsLiteral || Set(f, target)) continue;
                    object value = Make(f.FieldType, Name(f.Name), ContainerOf(target, f, parent, depth), depth);
                    if (value != null) f.SetValue(target, value);
                }
            }
        }

        static bool Set(FieldInfo f, object target) => f.GetValue(target) != null && !(f.GetValue(target) is Object o && o == null);

        /// <summary>The object a field's object goes under: its container's (Place), made first if need be, else the parent.</summary>
        static Transform ContainerOf(object target, FieldInfo f, Transform parent, int depth)
        {
            string container = null;
            for (Type t = target.GetType(); t != null && container == null; t = t.BaseType)
                Containers.TryGetValue((t, f.Name), out container);
            FieldInfo c = container == null ? null : Field(target.GetType(), container);
            if (c == null) return parent;
            if (!Set(c, target)) c.SetValue(target, Make(c.FieldType, Name(c.Name), ContainerOf(target, c, parent, depth), depth));
            object value = c.GetValue(target);
            return value is GameObject go ? go.transform : value is Component comp ? comp.transform : parent;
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

        static object Make(Type type, string name, Transform owner, int depth)
        {
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), new int[type.GetArrayRank()]);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type == typeof(GameObject))
                return Child(owner, name, false).gameObject;
            if (type == typeof(Transform) || type == typeof(RectTransform))
                return Child(owner, name, type == typeof(RectTransform));
            if (type == typeof(AudioClip)) return AudioClip.Create(name, 1, 1, 44100, false);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(1, 1) { name = name };
            if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            if (type == typeof(Material)) return new Material((Shader)null) { name = name };
            // An engine value the inspector holds (a gradient, a curve): a blank one.
            if (EngineType(type) && type.IsClass && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && type.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(type);
            // A view's transform (a plain class the scene file holds without a constructor): a child named after the field.
            if (type == typeof(Prinelix.UI.TransformViewAdapter)) return new Prinelix.UI.TransformViewAdapter(Child(owner, name, owner is RectTransform));
            Type concrete = ConcreteOf(type);
            if (concrete == null) return null;
            // One in the scene, or in the prefab being built (which the scene's search does not see).
            if (Shared(concrete) && !name.EndsWith("Prefab"))
            {
                var existing = Object.FindObjectOfType(concrete, true) ?? owner.root.GetComponentInChildren(concrete, true);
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
            Transform child = Child(owner, name, Ui(concrete));
            Component c = child.gameObject.GetComponent(concrete) ?? child.gameObject.AddComponent(concrete);
            Wire(c, depth + 1);
            return c;
        }

        /// <summary>The object of a field: a child of that name (made once), or for a ...Prefab field a prefab outside the scene.</summary>
        /// <summary>A UI object (a view, a UI component): it stands on a RectTransform, as do the objects under it.</summary>
        static bool Ui(Type t) =>
            typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(t) || typeof(Prinelix.UI.ViewAdapterBase).IsAssignableFrom(t)
            || t == typeof(Canvas) || t == typeof(CanvasGroup) || t.Namespace != null && (t.Namespace.StartsWith("UnityEngine.UI") || t.Namespace == "TMPro");

        static Transform Child(Transform owner, string name, bool ui)
        {
            if (name.EndsWith("Prefab"))
            {
                GameObject prefab = EngineLoop.CreatePrefab(name);
                return ui ? prefab.AddComponent<RectTransform>() : prefab.transform;
            }
            Transform found = owner.Find(name);
            if (found != null) return ui ? found.gameObject.AddComponent<RectTransform>() : found;
            var go = ui || owner is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.transform.SetParent(owner, false);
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

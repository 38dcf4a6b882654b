// Stand-in for UnityEngine: GameObject, the holder of components in the Transform hierarchy.
// It is partial so that the engine stand-in's rendering part can add CreatePrimitive (it needs the mesh and collider stand-ins).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal int m_SceneHandle;
        internal bool m_IsAsset;   // a prefab/asset: never gets messages, is not found, is not in a scene (EngineLoop.CreatePrefab, Resources.Register)
        string m_Tag = "Untagged";
        int m_Layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            m_Name = name ?? "";
            m_Transform = new Transform { m_GameObject = this };
            m_Components.Add(m_Transform);
            m_SceneHandle = SceneManager.NewObjectSceneHandle;
            EngineLoop.s_Objects.Add(this);
        }
        public GameObject(string name, params Type[] components) : this(name) { foreach (Type t in components) AddComponent(t); }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public int layer { get => m_Layer; set { if (value < 0 || value > 31) { Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]"); return; } m_Layer = value; } }
        /// <summary>
        /// Any string is stored as the tag, and null or empty becomes "Untagged". Unity instead
        /// throws a UnityException when the tag is not defined in the project's tag manager.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        public bool isStatic { get; set; }
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy { get { for (Transform t = m_Transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_ActiveSelf) return false; return true; } }
        internal bool IsLive => !m_Destroyed && !m_IsAsset && activeInHierarchy;
        public Scene scene => new Scene(m_IsAsset ? 0 : m_SceneHandle);
        /// <summary>
        /// This is a plain string comparison, so a tag that is not defined just gives false here.
        /// Unity also returns false but logs an error that the tag is not defined.
        /// </summary>
        public bool CompareTag(string tag) => m_Tag == tag;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = IsLive;
            m_ActiveSelf = value;
            bool now = IsLive;
            if (!was && now) EngineLoop.Activate(this);
            else if (was && !now) EngineLoop.Deactivate(this);
        }

        internal void SetSceneRecursive(int handle)
        {
            m_SceneHandle = handle;
            foreach (Transform c in m_Transform.m_Children) c.m_GameObject.SetSceneRecursive(handle);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            { Debug.LogError("AddComponent asking for invalid type " + componentType); return null; }
            if (typeof(Transform).IsAssignableFrom(componentType)) return ReplaceTransform(componentType);
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
            { Debug.LogError("The component " + componentType.Name + " can't be added because " + name + " already contains the same component."); return null; }
            // Two components that require each other (a cycle) are each added once.
            s_Requiring.Add(componentType);
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && !req.IsAbstract && GetComponent(req) == null && !s_Requiring.Contains(req)) AddComponent(req);
            s_Requiring.Remove(componentType);
            var c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            if (IsLive) EngineLoop.ComponentAdded(c);
            return c;
        }
        static readonly System.Collections.Generic.HashSet<Type> s_Requiring = new System.Collections.Generic.HashSet<Type>();
        internal void AttachComponent(Component c) { c.m_GameObject = this; m_Components.Add(c); if (c is MonoBehaviour mb) EngineLoop.s_Behaviours.Add(mb); }

        // The RectTransform hook: adding a Transform subclass (typeof(RectTransform) in the constructor or AddComponent<RectTransform>())
        // swaps this object's Transform for a new instance of that type, keeping parent, children, sibling order and local values.
        Component ReplaceTransform(Type type)
        {
            if (m_Transform.GetType() == type || type.IsInstanceOfType(m_Transform)) return m_Transform;
            var nt = (Transform)Activator.CreateInstance(type, true);
            Transform old = m_Transform;
            nt.m_GameObject = this;
            nt.m_LocalPosition = old.m_LocalPosition; nt.m_LocalRotation = old.m_LocalRotation; nt.m_LocalScale = old.m_LocalScale;
            nt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = nt;
            nt.m_Children.AddRange(old.m_Children);
            foreach (Transform ch in nt.m_Children) ch.m_Parent = nt;
            old.m_Children.Clear(); old.m_Parent = null; old.m_Destroyed = true;
            m_Components[m_Components.IndexOf(old)] = nt;
            m_Transform = nt;
            return nt;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components) if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null && (!(component is Object o) || o != null); }
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }
        public T[] GetComponents<T>() => Components(typeof(T)).Cast<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(Components(typeof(T)).Cast<T>()); }
        public Component[] GetComponents(Type type) => Components(type).ToArray();
        public void GetComponents(Type type, List<Component> results) { results.Clear(); results.AddRange(Components(type)); }
        internal IEnumerable<Component> Components(Type type) => m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToList();

        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive) => InChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => InChildren(typeof(T), false).Cast<T>().ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => InChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(InChildren(typeof(T), includeInactive).Cast<T>()); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => InChildren(type, includeInactive).ToArray();
        internal IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            void Walk(GameObject g)
            {
                if (!includeInactive && !g.activeInHierarchy) return;
                list.AddRange(g.Components(type));
                foreach (Transform ch in g.m_Transform.m_Children.ToArray()) Walk(ch.m_GameObject);
            }
            Walk(this);
            return list;
        }

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T), false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);
        public Component GetComponentInParent(Type type, bool includeInactive) => InParent(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>() => InParent(typeof(T), false).Cast<T>().ToArray();
        public T[] GetComponentsInParent<T>(bool includeInactive) => InParent(typeof(T), includeInactive).Cast<T>().ToArray();
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(InParent(typeof(T), includeInactive).Cast<T>()); }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false) => InParent(type, includeInactive).ToArray();
        internal IEnumerable<Component> InParent(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
                if (includeInactive || t.m_GameObject.activeInHierarchy) list.AddRange(t.m_GameObject.Components(type));
            return list;
        }

        // ---- messages ----
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!EngineLoop.SendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            for (Transform t = m_Transform; t != null; t = t.m_Parent) any |= EngineLoop.SendMessage(t.m_GameObject, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            void Walk(GameObject g) { if (!g.activeInHierarchy) return; any |= EngineLoop.SendMessage(g, methodName, parameter); foreach (Transform ch in g.m_Transform.m_Children.ToArray()) Walk(ch.m_GameObject); }
            Walk(this);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

        // ---- finding ----
        static IEnumerable<GameObject> LiveActive => EngineLoop.s_Objects.Where(g => !g.m_Destroyed && g.activeInHierarchy).ToList();
        /// <summary>By name, or by path "a/b/c" from a root ("/a/b" forces a root).</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.IndexOf('/') < 0) return LiveActive.FirstOrDefault(g => g.m_Name == name);
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string rootName = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject g in LiveActive)
            {
                if (name.StartsWith("/") && g.m_Transform.m_Parent != null) continue;
                if (g.m_Name != rootName) continue;
                if (slash < 0) return g;
                Transform t = g.m_Transform.Find(path.Substring(slash + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// A tag no live, active object carries gives null here, and an empty array from
        /// FindGameObjectsWithTag. Unity throws a UnityException when the tag is not defined in the
        /// tag manager.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => LiveActive.FirstOrDefault(g => g.m_Tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => LiveActive.Where(g => g.m_Tag == tag).ToArray();
    }
}

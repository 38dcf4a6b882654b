// Stand-in for UnityEngine: Resources over a registry the start fills (Resources.Register); Load answers null for what was not registered.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly List<(string path, Object asset)> s_Assets = new List<(string, Object)>();
        static string Norm(string p) => (p ?? "").Replace('\\', '/').Trim('/');

        /// <summary>Stand-in hook: makes an asset loadable at that path (no extension, as callers write it). A GameObject becomes a prefab (EngineLoop.CreatePrefab).</summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go && !go.m_IsAsset) EngineLoop.MarkAsset(go);
            s_Assets.Add((Norm(path), asset));
        }

        static bool Fits(Object a, Type type, out Object result)
        {
            result = null;
            if (a == null) return false;
            if (type.IsInstanceOfType(a)) { result = a; return true; }
            if (a is GameObject go && (typeof(Component).IsAssignableFrom(type) || type.IsInterface)) { result = go.GetComponent(type); return result != null; }
            return false;
        }
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            string p = Norm(path);
            foreach (var (ap, asset) in s_Assets) if (ap == p && Fits(asset, systemTypeInstance, out Object r)) return r;
            return null;
        }
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string p = Norm(path);
            var list = new List<Object>();
            foreach (var (ap, asset) in s_Assets)
                if ((p == "" || ap == p || ap.StartsWith(p + "/")) && Fits(asset, systemTypeInstance, out Object r)) list.Add(r);
            return list.ToArray();
        }
        /// <summary>
        /// Does nothing in this stub, while Unity frees the asset's loaded data from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        /// <summary>
        /// Returns an operation that is already done, where Unity's finishes over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => AsyncOperation.Done();
        internal static void Reset() => s_Assets.Clear();
    }
}

// Stand-in for UnityEngine: helper that puts the engine stand-in's static settings (RenderSettings, QualitySettings, ...) back to their defaults when EngineLoop.Reset runs.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class StaticState
    {
        /// <summary>Records the current values of the type's settable static properties and restores them on every EngineLoop.Reset.</summary>
        public static void Track(Type type)
        {
            var saved = new List<KeyValuePair<PropertyInfo, object>>();
            foreach (PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                if (!p.CanRead || !p.CanWrite || p.GetIndexParameters().Length > 0) continue;
                saved.Add(new KeyValuePair<PropertyInfo, object>(p, p.GetValue(null)));
            }
            EngineLoop.Resetting += () =>
            {
                foreach (KeyValuePair<PropertyInfo, object> kv in saved) kv.Key.SetValue(null, kv.Value);
            };
        }
    }
}

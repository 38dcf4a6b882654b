// Stand-in for UnityEngine Material, MaterialPropertyBlock and Shader: property values are held in dictionaries keyed by property id.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A bag of shader property values, shared by Material, MaterialPropertyBlock and the global shader state.</summary>
    internal sealed class ShaderProperties
    {
        public readonly Dictionary<int, object> Values = new Dictionary<int, object>();
        public readonly HashSet<string> Keywords = new HashSet<string>();

        public void Clear()
        {
            Values.Clear();
            Keywords.Clear();
        }

        public void CopyFrom(ShaderProperties o)
        {
            foreach (var kv in o.Values) Values[kv.Key] = kv.Value;
            foreach (string k in o.Keywords) Keywords.Add(k);
        }

        public void Set(string name, object value) { Values[Shader.PropertyToID(name)] = value; }

        public T Get<T>(string name)
        {
            object v;
            return Values.TryGetValue(Shader.PropertyToID(name), out v) && v is T t ? t : default(T);
        }
    }

    public class Material : Object, ISerializationCallbackReceiver
    {
        private ShaderProperties m_Props = new ShaderProperties();
        private Shader m_Shader;
        private int m_RenderQueue = -1;

        private Material() { }

        public Material(Shader shader)
        {
            m_Shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            if (source == null) return;
            m_Shader = source.m_Shader;
            m_RenderQueue = source.m_RenderQueue;
            name = source.name;
            m_Props.CopyFrom(source.m_Props);
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize() { }

        // Instantiate copies the fields one to one; this gives the copy its own property values instead of the original's.
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            var own = new ShaderProperties();
            own.CopyFrom(m_Props);
            m_Props = own;
        }

        public Shader shader
        {
            get => m_Shader;
            set => m_Shader = value;
        }

        /// <summary>The queue set on the material, else the geometry queue (2000).</summary>
        public int renderQueue
        {
            // The shader is never asked for its own queue, unlike Unity, where an unset queue
            // comes from the shader.
            get => m_RenderQueue >= 0 ? m_RenderQueue : 2000;
            set => m_RenderQueue = value;
        }

        public Color color
        {
            get => m_Props.Get<Color>("_Color");
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        /// <summary>Whether a value was set for the property (there is no shader source to declare any).</summary>
        public bool HasProperty(string name) => m_Props.Values.ContainsKey(Shader.PropertyToID(name));

        public void EnableKeyword(string keyword) { m_Props.Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Props.Keywords.Remove(keyword); }

        public void SetFloat(string name, float value) { m_Props.Set(name, value); }
        public void SetInt(string name, int value) { m_Props.Set(name, (float)value); }
        public void SetColor(string name, Color value) { m_Props.Set(name, value); }
        public void SetVector(string name, Vector4 value) { m_Props.Set(name, value); }
        public void SetTexture(string name, Texture value) { m_Props.Set(name, value); }
        public Texture GetTexture(string name) => m_Props.Get<Texture>(name);
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly ShaderProperties m_Props = new ShaderProperties();

        public void Clear() { m_Props.Clear(); }

        internal MaterialPropertyBlock Copy()
        {
            var b = new MaterialPropertyBlock();
            b.m_Props.CopyFrom(m_Props);
            return b;
        }

        internal void CopyFrom(MaterialPropertyBlock other) { m_Props.CopyFrom(other.m_Props); }

        public void SetFloat(string name, float value) { m_Props.Set(name, value); }
        public void SetColor(string name, Color value) { m_Props.Set(name, value); }
        public void SetVector(string name, Vector4 value) { m_Props.Set(name, value); }
        public void SetTexture(string name, Texture value) { m_Props.Set(name, value); }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly ShaderProperties s_Globals = new ShaderProperties();

        static Shader()
        {
            EngineLoop.Resetting += () => s_Globals.Clear();
        }

        private Shader() { }

        /// <summary>Shaders are made on request by name, since there is no shader source to look in.</summary>
        public static Shader Find(string name)
        {
            // Any other name gets a shader here, made once and kept in s_Shaders, unlike Unity,
            // which returns null for a shader it does not know.
            if (string.IsNullOrEmpty(name)) return null;
            Shader s;
            if (!s_Shaders.TryGetValue(name, out s) || s == null)
            {
                s = new Shader { name = name };
                s_Shaders[name] = s;
            }
            return s;
        }

        public static int PropertyToID(string name)
        {
            if (name == null) name = "";
            lock (s_Ids)
            {
                int id;
                if (!s_Ids.TryGetValue(name, out id))
                {
                    id = s_Ids.Count + 1;
                    s_Ids[name] = id;
                }
                return id;
            }
        }

        public static void EnableKeyword(string keyword) { s_Globals.Keywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { s_Globals.Keywords.Remove(keyword); }

        public static void SetGlobalFloat(string name, float value) { s_Globals.Set(name, value); }
        public static void SetGlobalColor(string name, Color value) { s_Globals.Set(name, value); }
        public static void SetGlobalVector(string name, Vector4 value) { s_Globals.Set(name, value); }
        public static void SetGlobalTexture(string name, Texture value) { s_Globals.Set(name, value); }
    }
}

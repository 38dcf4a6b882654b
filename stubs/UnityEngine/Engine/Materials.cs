// Stand-in for UnityEngine Material, MaterialPropertyBlock and Shader: property values are held in dictionaries keyed by property id.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A bag of shader property values, shared by Material, MaterialPropertyBlock and the global shader state.</summary>
    internal sealed class ShaderProperties
    {
        public readonly Dictionary<int, float> Floats = new Dictionary<int, float>();
        public readonly Dictionary<int, int> Ints = new Dictionary<int, int>();
        public readonly Dictionary<int, Color> Colors = new Dictionary<int, Color>();
        public readonly Dictionary<int, Vector4> Vectors = new Dictionary<int, Vector4>();
        public readonly Dictionary<int, Matrix4x4> Matrices = new Dictionary<int, Matrix4x4>();
        public readonly Dictionary<int, Texture> Textures = new Dictionary<int, Texture>();
        public readonly Dictionary<int, Vector2> Offsets = new Dictionary<int, Vector2>();
        public readonly Dictionary<int, Vector2> Scales = new Dictionary<int, Vector2>();
        public readonly Dictionary<int, float[]> FloatArrays = new Dictionary<int, float[]>();
        public readonly Dictionary<int, Vector4[]> VectorArrays = new Dictionary<int, Vector4[]>();
        public readonly Dictionary<int, Matrix4x4[]> MatrixArrays = new Dictionary<int, Matrix4x4[]>();
        public readonly Dictionary<int, ComputeBuffer> Buffers = new Dictionary<int, ComputeBuffer>();
        public readonly HashSet<string> Keywords = new HashSet<string>();

        public bool IsEmpty => Floats.Count == 0 && Ints.Count == 0 && Colors.Count == 0 && Vectors.Count == 0 && Matrices.Count == 0
            && Textures.Count == 0 && FloatArrays.Count == 0 && VectorArrays.Count == 0 && MatrixArrays.Count == 0 && Buffers.Count == 0;

        public bool Has(int id) => Floats.ContainsKey(id) || Ints.ContainsKey(id) || Colors.ContainsKey(id) || Vectors.ContainsKey(id)
            || Matrices.ContainsKey(id) || Textures.ContainsKey(id) || FloatArrays.ContainsKey(id) || VectorArrays.ContainsKey(id)
            || MatrixArrays.ContainsKey(id) || Buffers.ContainsKey(id);

        public void Clear()
        {
            Floats.Clear(); Ints.Clear(); Colors.Clear(); Vectors.Clear(); Matrices.Clear(); Textures.Clear();
            Offsets.Clear(); Scales.Clear(); FloatArrays.Clear(); VectorArrays.Clear(); MatrixArrays.Clear(); Buffers.Clear(); Keywords.Clear();
        }

        public void CopyFrom(ShaderProperties o)
        {
            foreach (var kv in o.Floats) Floats[kv.Key] = kv.Value;
            foreach (var kv in o.Ints) Ints[kv.Key] = kv.Value;
            foreach (var kv in o.Colors) Colors[kv.Key] = kv.Value;
            foreach (var kv in o.Vectors) Vectors[kv.Key] = kv.Value;
            foreach (var kv in o.Matrices) Matrices[kv.Key] = kv.Value;
            foreach (var kv in o.Textures) Textures[kv.Key] = kv.Value;
            foreach (var kv in o.Offsets) Offsets[kv.Key] = kv.Value;
            foreach (var kv in o.Scales) Scales[kv.Key] = kv.Value;
            foreach (var kv in o.FloatArrays) FloatArrays[kv.Key] = (float[])kv.Value.Clone();
            foreach (var kv in o.VectorArrays) VectorArrays[kv.Key] = (Vector4[])kv.Value.Clone();
            foreach (var kv in o.MatrixArrays) MatrixArrays[kv.Key] = (Matrix4x4[])kv.Value.Clone();
            foreach (var kv in o.Buffers) Buffers[kv.Key] = kv.Value;
            foreach (string k in o.Keywords) Keywords.Add(k);
        }

        public float GetFloat(int id)
        {
            float f; int i;
            if (Floats.TryGetValue(id, out f)) return f;
            if (Ints.TryGetValue(id, out i)) return i;
            return 0f;
        }

        public Color GetColor(int id)
        {
            Color c; Vector4 v;
            if (Colors.TryGetValue(id, out c)) return c;
            if (Vectors.TryGetValue(id, out v)) return new Color(v.x, v.y, v.z, v.w);
            return new Color(0f, 0f, 0f, 0f);
        }

        public Vector4 GetVector(int id)
        {
            Vector4 v; Color c;
            if (Vectors.TryGetValue(id, out v)) return v;
            if (Colors.TryGetValue(id, out c)) return new Vector4(c.r, c.g, c.b, c.a);
            return Vector4.zero;
        }

        public void SetColor(int id, Color c) { Colors[id] = c; Vectors.Remove(id); }
        public void SetVector(int id, Vector4 v) { Vectors[id] = v; Colors.Remove(id); }
    }

    public class Material : Object, ISerializationCallbackReceiver
    {
        internal ShaderProperties m_Props = new ShaderProperties();
        private Shader m_Shader;
        private int m_RenderQueue = -1;

        private Material() { }

        void ISerializationCallbackReceiver.OnBeforeSerialize() { }

        // Instantiate copies a built-in component's fields one to one; this gives the copy its own state instead of the original's.
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            var own = new ShaderProperties();
            own.CopyFrom(m_Props);
            m_Props = own;
        }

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
            enableInstancing = source.enableInstancing;
            globalIlluminationFlags = source.globalIlluminationFlags;
            m_Props.CopyFrom(source.m_Props);
        }

        public Shader shader
        {
            get => m_Shader;
            set => m_Shader = value;
        }

        public int renderQueue
        {
            get => m_RenderQueue >= 0 ? m_RenderQueue : (m_Shader != null ? m_Shader.renderQueue : 2000);
            set => m_RenderQueue = value;
        }

        internal bool enableInstancing { get; set; }
        internal MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; } = MaterialGlobalIlluminationFlags.EmissiveIsBlack;

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        internal bool HasProperty(int nameID) => m_Props.Has(nameID) || (m_Shader != null && m_Shader.Declares(nameID));

        public void EnableKeyword(string keyword) { m_Props.Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Props.Keywords.Remove(keyword); }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        internal void SetFloat(int nameID, float value) { m_Props.Floats[nameID] = value; }

        public void SetInt(string name, int value) { SetInt(Shader.PropertyToID(name), value); }
        internal void SetInt(int nameID, int value) { m_Props.Floats[nameID] = value; }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        internal void SetColor(int nameID, Color value) { m_Props.SetColor(nameID, value); }
        internal Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        internal Color GetColor(int nameID) => m_Props.GetColor(nameID);

        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        internal void SetVector(int nameID, Vector4 value) { m_Props.SetVector(nameID, value); }

        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        internal void SetTexture(int nameID, Texture value) { m_Props.Textures[nameID] = value; }
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        internal Texture GetTexture(int nameID)
        {
            Texture t;
            return m_Props.Textures.TryGetValue(nameID, out t) ? t : null;
        }
    }

    [System.Flags]
    public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, EmissiveIsBlack = 4, AnyEmissive = 3 }

    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderProperties m_Props = new ShaderProperties();

        public void Clear() { m_Props.Clear(); }

        internal MaterialPropertyBlock Copy()
        {
            var b = new MaterialPropertyBlock();
            b.m_Props.CopyFrom(m_Props);
            return b;
        }

        internal void CopyFrom(MaterialPropertyBlock other) { m_Props.CopyFrom(other.m_Props); }

        public void SetFloat(string name, float value) { m_Props.Floats[Shader.PropertyToID(name)] = value; }
        public void SetColor(string name, Color value) { m_Props.SetColor(Shader.PropertyToID(name), value); }
        public void SetVector(string name, Vector4 value) { m_Props.SetVector(Shader.PropertyToID(name), value); }
        public void SetTexture(string name, Texture value) { m_Props.Textures[Shader.PropertyToID(name)] = value; }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        internal static readonly ShaderProperties s_Globals = new ShaderProperties();

        internal static int globalMaximumLOD { get; set; } = int.MaxValue;

        static Shader()
        {
            EngineLoop.Resetting += () => { s_Globals.Clear(); globalMaximumLOD = int.MaxValue; };
        }
        internal int renderQueue { get; set; } = 2000;

        private Shader() { }

        private Shader(string name)
        {
            this.name = name;
        }

        internal bool Declares(int nameID) => false;

        /// <summary>Shaders are made on request by name, since there is no shader source to look in.</summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Shader s;
            if (!s_Shaders.TryGetValue(name, out s) || s == null)
            {
                s = new Shader(name);
                s_Shaders[name] = s;
            }
            return s;
        }

        public static int PropertyToID(string name)
        {
            if (name == null) name = "";
            int id;
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name, out id))
                {
                    id = s_Ids.Count + 1;
                    s_Ids[name] = id;
                }
            }
            return id;
        }

        public static void EnableKeyword(string keyword) { s_Globals.Keywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { s_Globals.Keywords.Remove(keyword); }

        public static void SetGlobalFloat(string name, float value) { s_Globals.Floats[PropertyToID(name)] = value; }
        public static void SetGlobalColor(string name, Color value) { s_Globals.SetColor(PropertyToID(name), value); }
        public static void SetGlobalVector(string name, Vector4 value) { s_Globals.SetVector(PropertyToID(name), value); }
        public static void SetGlobalTexture(string name, Texture value) { s_Globals.Textures[PropertyToID(name)] = value; }
    }
}

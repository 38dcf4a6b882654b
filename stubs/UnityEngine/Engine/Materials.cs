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

        public bool enableInstancing { get; set; }
        public bool doubleSidedGI { get; set; }
        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; } = MaterialGlobalIlluminationFlags.EmissiveIsBlack;
        public int passCount => 1;

        public string[] shaderKeywords
        {
            get
            {
                var list = new List<string>(m_Props.Keywords);
                return list.ToArray();
            }
            set
            {
                m_Props.Keywords.Clear();
                if (value != null) foreach (string k in value) m_Props.Keywords.Add(k);
            }
        }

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

        public Vector2 mainTextureOffset
        {
            get => GetTextureOffset("_MainTex");
            set => SetTextureOffset("_MainTex", value);
        }

        public Vector2 mainTextureScale
        {
            get => GetTextureScale("_MainTex");
            set => SetTextureScale("_MainTex", value);
        }

        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        public bool HasProperty(int nameID) => m_Props.Has(nameID) || (m_Shader != null && m_Shader.Declares(nameID));

        public void EnableKeyword(string keyword) { m_Props.Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Props.Keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) => m_Props.Keywords.Contains(keyword);

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { m_Props.Floats[nameID] = value; }
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => m_Props.GetFloat(nameID);

        public void SetInt(string name, int value) { SetInt(Shader.PropertyToID(name), value); }
        public void SetInt(int nameID, int value) { m_Props.Floats[nameID] = value; }
        public int GetInt(string name) => GetInt(Shader.PropertyToID(name));
        public int GetInt(int nameID) => (int)m_Props.GetFloat(nameID);
        public void SetInteger(string name, int value) { m_Props.Ints[Shader.PropertyToID(name)] = value; }
        public void SetInteger(int nameID, int value) { m_Props.Ints[nameID] = value; }
        public int GetInteger(string name) => (int)m_Props.GetFloat(Shader.PropertyToID(name));
        public int GetInteger(int nameID) => (int)m_Props.GetFloat(nameID);

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { m_Props.SetColor(nameID, value); }
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => m_Props.GetColor(nameID);

        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { m_Props.SetVector(nameID, value); }
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => m_Props.GetVector(nameID);

        public void SetMatrix(string name, Matrix4x4 value) { SetMatrix(Shader.PropertyToID(name), value); }
        public void SetMatrix(int nameID, Matrix4x4 value) { m_Props.Matrices[nameID] = value; }
        public Matrix4x4 GetMatrix(string name) => GetMatrix(Shader.PropertyToID(name));
        public Matrix4x4 GetMatrix(int nameID)
        {
            Matrix4x4 m;
            return m_Props.Matrices.TryGetValue(nameID, out m) ? m : Matrix4x4.identity;
        }

        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { m_Props.Textures[nameID] = value; }
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID)
        {
            Texture t;
            return m_Props.Textures.TryGetValue(nameID, out t) ? t : null;
        }

        public void SetTextureOffset(string name, Vector2 value) { m_Props.Offsets[Shader.PropertyToID(name)] = value; }
        public void SetTextureOffset(int nameID, Vector2 value) { m_Props.Offsets[nameID] = value; }
        public Vector2 GetTextureOffset(string name) => GetTextureOffset(Shader.PropertyToID(name));
        public Vector2 GetTextureOffset(int nameID)
        {
            Vector2 v;
            return m_Props.Offsets.TryGetValue(nameID, out v) ? v : Vector2.zero;
        }

        public void SetTextureScale(string name, Vector2 value) { m_Props.Scales[Shader.PropertyToID(name)] = value; }
        public void SetTextureScale(int nameID, Vector2 value) { m_Props.Scales[nameID] = value; }
        public Vector2 GetTextureScale(string name) => GetTextureScale(Shader.PropertyToID(name));
        public Vector2 GetTextureScale(int nameID)
        {
            Vector2 v;
            return m_Props.Scales.TryGetValue(nameID, out v) ? v : Vector2.one;
        }

        public void SetFloatArray(string name, float[] values) { m_Props.FloatArrays[Shader.PropertyToID(name)] = (float[])values.Clone(); }
        public void SetFloatArray(int nameID, float[] values) { m_Props.FloatArrays[nameID] = (float[])values.Clone(); }
        public void SetVectorArray(string name, Vector4[] values) { m_Props.VectorArrays[Shader.PropertyToID(name)] = (Vector4[])values.Clone(); }
        public void SetVectorArray(int nameID, Vector4[] values) { m_Props.VectorArrays[nameID] = (Vector4[])values.Clone(); }
        public void SetMatrixArray(string name, Matrix4x4[] values) { m_Props.MatrixArrays[Shader.PropertyToID(name)] = (Matrix4x4[])values.Clone(); }
        public void SetMatrixArray(int nameID, Matrix4x4[] values) { m_Props.MatrixArrays[nameID] = (Matrix4x4[])values.Clone(); }
        public void SetBuffer(string name, ComputeBuffer value) { m_Props.Buffers[Shader.PropertyToID(name)] = value; }
        public void SetBuffer(int nameID, ComputeBuffer value) { m_Props.Buffers[nameID] = value; }

        public void SetOverrideTag(string tag, string val) { }
        public string GetTag(string tag, bool searchFallbacks, string defaultValue = "") => defaultValue;
        public void SetPass(int pass) { }
        public bool SetShaderPassEnabled(string passName, bool enabled) => true;

        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null) return;
            m_Props.CopyFrom(mat.m_Props);
        }

        public void Lerp(Material start, Material end, float t)
        {
            foreach (var kv in start.m_Props.Floats)
            {
                float b;
                m_Props.Floats[kv.Key] = end.m_Props.Floats.TryGetValue(kv.Key, out b) ? Mathf.Lerp(kv.Value, b, t) : kv.Value;
            }
            foreach (var kv in start.m_Props.Colors)
            {
                Color b;
                m_Props.Colors[kv.Key] = end.m_Props.Colors.TryGetValue(kv.Key, out b) ? Color.Lerp(kv.Value, b, t) : kv.Value;
            }
        }
    }

    [System.Flags]
    public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, EmissiveIsBlack = 4, AnyEmissive = 3 }

    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderProperties m_Props = new ShaderProperties();

        public bool isEmpty => m_Props.IsEmpty;

        public void Clear() { m_Props.Clear(); }

        internal MaterialPropertyBlock Copy()
        {
            var b = new MaterialPropertyBlock();
            b.m_Props.CopyFrom(m_Props);
            return b;
        }

        internal void CopyFrom(MaterialPropertyBlock other) { m_Props.CopyFrom(other.m_Props); }

        public bool HasProperty(string name) => m_Props.Has(Shader.PropertyToID(name));
        public bool HasProperty(int nameID) => m_Props.Has(nameID);

        public void SetFloat(string name, float value) { m_Props.Floats[Shader.PropertyToID(name)] = value; }
        public void SetFloat(int nameID, float value) { m_Props.Floats[nameID] = value; }
        public float GetFloat(string name) => m_Props.GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => m_Props.GetFloat(nameID);
        public void SetInt(string name, int value) { m_Props.Floats[Shader.PropertyToID(name)] = value; }
        public void SetInt(int nameID, int value) { m_Props.Floats[nameID] = value; }
        public int GetInt(string name) => (int)m_Props.GetFloat(Shader.PropertyToID(name));
        public int GetInt(int nameID) => (int)m_Props.GetFloat(nameID);
        public void SetColor(string name, Color value) { m_Props.SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { m_Props.SetColor(nameID, value); }
        public Color GetColor(string name) => m_Props.GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => m_Props.GetColor(nameID);
        public void SetVector(string name, Vector4 value) { m_Props.SetVector(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { m_Props.SetVector(nameID, value); }
        public Vector4 GetVector(string name) => m_Props.GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => m_Props.GetVector(nameID);
        public void SetMatrix(string name, Matrix4x4 value) { m_Props.Matrices[Shader.PropertyToID(name)] = value; }
        public void SetMatrix(int nameID, Matrix4x4 value) { m_Props.Matrices[nameID] = value; }
        public void SetTexture(string name, Texture value) { m_Props.Textures[Shader.PropertyToID(name)] = value; }
        public void SetTexture(int nameID, Texture value) { m_Props.Textures[nameID] = value; }
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID)
        {
            Texture t;
            return m_Props.Textures.TryGetValue(nameID, out t) ? t : null;
        }
        public void SetFloatArray(string name, float[] values) { m_Props.FloatArrays[Shader.PropertyToID(name)] = (float[])values.Clone(); }
        public void SetFloatArray(int nameID, float[] values) { m_Props.FloatArrays[nameID] = (float[])values.Clone(); }
        public void SetFloatArray(string name, List<float> values) { m_Props.FloatArrays[Shader.PropertyToID(name)] = values.ToArray(); }
        public void SetFloatArray(int nameID, List<float> values) { m_Props.FloatArrays[nameID] = values.ToArray(); }
        public void SetVectorArray(string name, Vector4[] values) { m_Props.VectorArrays[Shader.PropertyToID(name)] = (Vector4[])values.Clone(); }
        public void SetVectorArray(int nameID, Vector4[] values) { m_Props.VectorArrays[nameID] = (Vector4[])values.Clone(); }
        public void SetVectorArray(string name, List<Vector4> values) { m_Props.VectorArrays[Shader.PropertyToID(name)] = values.ToArray(); }
        public void SetVectorArray(int nameID, List<Vector4> values) { m_Props.VectorArrays[nameID] = values.ToArray(); }
        public void SetMatrixArray(string name, Matrix4x4[] values) { m_Props.MatrixArrays[Shader.PropertyToID(name)] = (Matrix4x4[])values.Clone(); }
        public void SetMatrixArray(int nameID, Matrix4x4[] values) { m_Props.MatrixArrays[nameID] = (Matrix4x4[])values.Clone(); }
        public void SetBuffer(string name, ComputeBuffer value) { m_Props.Buffers[Shader.PropertyToID(name)] = value; }
        public void SetBuffer(int nameID, ComputeBuffer value) { m_Props.Buffers[nameID] = value; }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        internal static readonly ShaderProperties s_Globals = new ShaderProperties();

        public static int globalMaximumLOD { get; set; } = int.MaxValue;

        static Shader()
        {
            EngineLoop.Resetting += () => { s_Globals.Clear(); globalMaximumLOD = int.MaxValue; };
        }

        public int maximumLOD { get; set; } = int.MaxValue;
        public int renderQueue { get; internal set; } = 2000;
        public bool isSupported => true;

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
        public static bool IsKeywordEnabled(string keyword) => s_Globals.Keywords.Contains(keyword);

        public static void SetGlobalFloat(string name, float value) { s_Globals.Floats[PropertyToID(name)] = value; }
        public static void SetGlobalFloat(int nameID, float value) { s_Globals.Floats[nameID] = value; }
        public static float GetGlobalFloat(string name) => s_Globals.GetFloat(PropertyToID(name));
        public static float GetGlobalFloat(int nameID) => s_Globals.GetFloat(nameID);
        public static void SetGlobalInt(string name, int value) { s_Globals.Floats[PropertyToID(name)] = value; }
        public static void SetGlobalInt(int nameID, int value) { s_Globals.Floats[nameID] = value; }
        public static int GetGlobalInt(string name) => (int)s_Globals.GetFloat(PropertyToID(name));
        public static int GetGlobalInt(int nameID) => (int)s_Globals.GetFloat(nameID);
        public static void SetGlobalColor(string name, Color value) { s_Globals.SetColor(PropertyToID(name), value); }
        public static void SetGlobalColor(int nameID, Color value) { s_Globals.SetColor(nameID, value); }
        public static Color GetGlobalColor(string name) => s_Globals.GetColor(PropertyToID(name));
        public static Color GetGlobalColor(int nameID) => s_Globals.GetColor(nameID);
        public static void SetGlobalVector(string name, Vector4 value) { s_Globals.SetVector(PropertyToID(name), value); }
        public static void SetGlobalVector(int nameID, Vector4 value) { s_Globals.SetVector(nameID, value); }
        public static Vector4 GetGlobalVector(string name) => s_Globals.GetVector(PropertyToID(name));
        public static Vector4 GetGlobalVector(int nameID) => s_Globals.GetVector(nameID);
        public static void SetGlobalMatrix(string name, Matrix4x4 value) { s_Globals.Matrices[PropertyToID(name)] = value; }
        public static void SetGlobalMatrix(int nameID, Matrix4x4 value) { s_Globals.Matrices[nameID] = value; }
        public static void SetGlobalTexture(string name, Texture value) { s_Globals.Textures[PropertyToID(name)] = value; }
        public static void SetGlobalTexture(int nameID, Texture value) { s_Globals.Textures[nameID] = value; }
        public static Texture GetGlobalTexture(string name) => GetGlobalTexture(PropertyToID(name));
        public static Texture GetGlobalTexture(int nameID)
        {
            Texture t;
            return s_Globals.Textures.TryGetValue(nameID, out t) ? t : null;
        }
        public static void SetGlobalFloatArray(string name, float[] values) { s_Globals.FloatArrays[PropertyToID(name)] = (float[])values.Clone(); }
        public static void SetGlobalFloatArray(int nameID, float[] values) { s_Globals.FloatArrays[nameID] = (float[])values.Clone(); }
        public static void SetGlobalVectorArray(string name, Vector4[] values) { s_Globals.VectorArrays[PropertyToID(name)] = (Vector4[])values.Clone(); }
        public static void SetGlobalVectorArray(int nameID, Vector4[] values) { s_Globals.VectorArrays[nameID] = (Vector4[])values.Clone(); }
        public static void SetGlobalMatrixArray(string name, Matrix4x4[] values) { s_Globals.MatrixArrays[PropertyToID(name)] = (Matrix4x4[])values.Clone(); }
        public static void SetGlobalMatrixArray(int nameID, Matrix4x4[] values) { s_Globals.MatrixArrays[nameID] = (Matrix4x4[])values.Clone(); }
        public static void SetGlobalBuffer(string name, ComputeBuffer value) { s_Globals.Buffers[PropertyToID(name)] = value; }
        public static void SetGlobalBuffer(int nameID, ComputeBuffer value) { s_Globals.Buffers[nameID] = value; }
        public static void WarmupAllShaders() { }
    }
}

// Stand-in for UnityEngine textures (Texture, Texture2D, Texture3D, RenderTexture) and Sprite: pixels live in arrays; LoadImage reads 8-bit PNG.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14,
        RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, YUY2 = 21, RGB9e5Float = 22, BC4 = 26, BC5 = 27,
        BC6H = 24, BC7 = 25, DXT1Crunched = 28, DXT5Crunched = 29, RG16 = 62, R8 = 63
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8, DefaultHDR = 9,
        ARGB64 = 10, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16, ARGBInt = 17, RGInt = 18, RInt = 19,
        BGRA32 = 20, RGB111110Float = 22, RG32 = 23, RGBAUShort = 24, RG16 = 25
    }

    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }

    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        public virtual int width
        {
            get => m_Width;
            set => m_Width = value;
        }

        public virtual int height
        {
            get => m_Height;
            set => m_Height = value;
        }

        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
    }

    public sealed class Texture2D : Texture
    {
        private Color[] m_Pixels;
        private static Texture2D s_White, s_Black;


        private Texture2D() : this(1, 1) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_Width = Math.Max(1, width);
            m_Height = Math.Max(1, height);
            m_Pixels = new Color[m_Width * m_Height];
        }

        private static Texture2D Filled(Color c, string name)
        {
            var t = new Texture2D(4, 4);
            for (int i = 0; i < t.m_Pixels.Length; i++) t.m_Pixels[i] = c;
            t.name = name;
            return t;
        }

        public static Texture2D whiteTexture => s_White != null ? s_White : (s_White = Filled(Color.white, "UnityWhite"));
        public static Texture2D blackTexture => s_Black != null ? s_Black : (s_Black = Filled(new Color(0f, 0f, 0f, 0f), "UnityBlack"));

        internal bool Resize(int width, int height)
        {
            m_Width = Math.Max(1, width);
            m_Height = Math.Max(1, height);
            m_Pixels = new Color[m_Width * m_Height];
            return true;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = color;
        }

        private int Wrap(int v, int size)
        {
            if (wrapMode == TextureWrapMode.Clamp) return Mathf.Clamp(v, 0, size - 1);
            int m = v % size;
            return m < 0 ? m + size : m;
        }

        public Color GetPixel(int x, int y) => m_Pixels[Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)];

        public Color[] GetPixels() => (Color[])m_Pixels.Clone();

        public void SetPixels(Color[] colors)
        {
            // An array of the wrong length is copied as far as it fits here; Unity rejects an
            // array whose length does not match the texture's pixel count.
            int n = Math.Min(colors.Length, m_Pixels.Length);
            Array.Copy(colors, m_Pixels, n);
        }

        /// <summary>
        /// Apply does nothing here; in Unity it uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }

        /// <summary>Reads from the screen, which is blank here: the block turns black.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                    SetPixel(destX + i, destY + j, new Color(0f, 0f, 0f, 1f));
        }

        /// <summary>Loads a PNG (8-bit, not interlaced); false when the data can't be read.</summary>
        public bool LoadImage(byte[] data) => LoadImage(data, false);

        internal bool LoadImage(byte[] data, bool markNonReadable)
        {
            int w, h;
            Color[] pixels = Png.Decode(data, out w, out h);
            if (pixels == null)
            {
                // As the engine does on a decoding failure: an 8x8 red-and-white question-mark stand-in.
                Resize(8, 8);
                // The 8x8 image is filled with solid red here, not the question-mark picture that
                // Unity shows.
                for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = Color.red;
                return false;
            }
            m_Width = w;
            m_Height = h;
            m_Pixels = pixels;
            return true;
        }
    }

    internal static class Png
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        private static uint ReadBE(byte[] d, int at) => (uint)(d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3]);

        public static Color[] Decode(byte[] data, out int width, out int height)
        {
            width = height = 0;
            if (data == null || data.Length < 8) return null;
            for (int i = 0; i < 8; i++) if (data[i] != Signature[i]) return null;
            int colorType = -1, depth = 0, interlace = 0;
            var idat = new MemoryStream();
            byte[] palette = null;
            int at = 8;
            try
            {
                while (at + 8 <= data.Length)
                {
                    int len = (int)ReadBE(data, at);
                    string type = System.Text.Encoding.ASCII.GetString(data, at + 4, 4);
                    int body = at + 8;
                    if (type == "IHDR")
                    {
                        width = (int)ReadBE(data, body);
                        height = (int)ReadBE(data, body + 4);
                        depth = data[body + 8];
                        colorType = data[body + 9];
                        interlace = data[body + 12];
                    }
                    else if (type == "PLTE")
                    {
                        palette = new byte[len];
                        Array.Copy(data, body, palette, 0, len);
                    }
                    else if (type == "IDAT") idat.Write(data, body, len);
                    else if (type == "IEND") break;
                    at = body + len + 4;
                }
                // Only 8-bit, non-interlaced PNG is decoded here, so anything else makes LoadImage
                // fail; Unity's LoadImage also reads 16-bit PNG and JPG.
                if (depth != 8 || interlace != 0 || width <= 0 || height <= 0) return null;
                int channels;
                switch (colorType)
                {
                    case 0: channels = 1; break;
                    case 2: channels = 3; break;
                    case 3: channels = 1; if (palette == null) return null; break;
                    case 4: channels = 2; break;
                    case 6: channels = 4; break;
                    default: return null;
                }
                idat.Position = 0;
                var inflated = new MemoryStream();
                using (var z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(inflated);
                byte[] raw = inflated.ToArray();
                int stride = width * channels;
                if (raw.Length < (stride + 1) * height) return null;
                var prev = new byte[stride];
                var cur = new byte[stride];
                var pixels = new Color[width * height];
                for (int y = 0; y < height; y++)
                {
                    int filter = raw[y * (stride + 1)];
                    Array.Copy(raw, y * (stride + 1) + 1, cur, 0, stride);
                    for (int i = 0; i < stride; i++)
                    {
                        int a = i >= channels ? cur[i - channels] : 0;
                        int b = prev[i];
                        int c = i >= channels ? prev[i - channels] : 0;
                        int add;
                        switch (filter)
                        {
                            case 1: add = a; break;
                            case 2: add = b; break;
                            case 3: add = (a + b) / 2; break;
                            case 4:
                                int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                                add = pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                                break;
                            default: add = 0; break;
                        }
                        cur[i] = (byte)(cur[i] + add);
                    }
                    int row = height - 1 - y;
                    for (int x = 0; x < width; x++)
                    {
                        int o = x * channels;
                        Color32 px;
                        switch (colorType)
                        {
                            case 0: px = new Color32(cur[o], cur[o], cur[o], 255); break;
                            case 2: px = new Color32(cur[o], cur[o + 1], cur[o + 2], 255); break;
                            case 3: int k = cur[o] * 3; px = new Color32(palette[k], palette[k + 1], palette[k + 2], 255); break;
                            case 4: px = new Color32(cur[o], cur[o], cur[o], cur[o + 1]); break;
                            default: px = new Color32(cur[o], cur[o + 1], cur[o + 2], cur[o + 3]); break;
                        }
                        pixels[row * width + x] = px;
                    }
                    byte[] t = prev; prev = cur; cur = t;
                }
                return pixels;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public sealed class Texture3D : Texture
    {
        private Color[] m_Pixels;


        private Texture3D() : this(1, 1, 1, TextureFormat.RGBA32, false) { }

        public Texture3D(int width, int height, int depth, TextureFormat format, bool mipChain)
        {
            m_Width = Math.Max(1, width);
            m_Height = Math.Max(1, height);
            m_Pixels = new Color[m_Width * m_Height * Math.Max(1, depth)];
        }
        public void SetPixels(Color[] colors) { Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length)); }
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; } = true;

        private RenderTexture() : this(1, 1, 0) { }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default(Vector4))
        {
            return new Sprite { name = texture != null ? texture.name : "" };
        }
    }
}

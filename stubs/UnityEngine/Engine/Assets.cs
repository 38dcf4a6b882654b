// Stand-in for UnityEngine asset containers: TextAsset (its text), AssetBundle and its requests (the bundle files are those the start registers; their assets by name), UnityEngine.Analytics (no-op).
namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string m_Text;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            m_Text = text ?? "";
        }

        public string text => m_Text;

        public override string ToString() => text;
    }

    public class AssetBundle : Object
    {
        static readonly System.Collections.Generic.Dictionary<string, Object[]> s_Files = new System.Collections.Generic.Dictionary<string, Object[]>();
        readonly Object[] m_Assets;

        static AssetBundle()
        {
            EngineLoop.Resetting += s_Files.Clear;
        }

        private AssetBundle(Object[] assets) { m_Assets = assets; }

        /// <summary>Stand-in hook: a bundle file the game ships under that name (its path in the bundles folder), holding
        /// these assets under their names. A GameObject becomes a prefab.</summary>
        public static void Register(string name, params Object[] assets)
        {
            foreach (Object a in assets) if (a is GameObject go && !go.m_IsAsset) EngineLoop.MarkAsset(go);
            s_Files[name.Replace('\\', '/').Trim('/')] = assets;
        }

        /// <summary>The bundle in the file that the path or URL names, else null (no such file).</summary>
        internal static AssetBundle Open(string path)
        {
            foreach (var file in s_Files)
                if (path.Replace('\\', '/').EndsWith("/" + file.Key)) return new AssetBundle(file.Value);
            return null;
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            var request = new AssetBundleRequest { m_Asset = System.Array.Find(m_Assets, a => a.name == name) };
            request.Finish();
            return request;
        }

        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object m_Asset;
        /// <summary>The asset of that name in the bundle, else null.</summary>
        public Object asset => m_Asset;
    }
}

namespace UnityEngine.Analytics
{
    /// <summary>Analytics are off: nothing is recorded or sent.</summary>
    public static class Analytics
    {
    }
}

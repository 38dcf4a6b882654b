// Stand-in for UnityEngine asset containers: TextAsset (text and bytes), AssetBundle and its requests (no bundle can be loaded here: loads answer null), UnityEngine.Analytics (no-op).
using System;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
        }

        /// <summary>A text asset over raw bytes (binary assets are TextAssets in the engine too).</summary>
        public TextAsset(byte[] bytes)
        {
            m_Bytes = bytes != null ? (byte[])bytes.Clone() : new byte[0];
        }

        public string text => Encoding.UTF8.GetString(m_Bytes);

        public override string ToString() => text;
    }

    public class AssetBundle : Object
    {
        private AssetBundle() { }

        public AssetBundleRequest LoadAssetAsync(string name) => AssetBundleRequest.Empty();

        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset => null;

        internal static AssetBundleRequest Empty()
        {
            var request = new AssetBundleRequest();
            request.Finish();
            return request;
        }
    }
}

namespace UnityEngine.Analytics
{

    /// <summary>Analytics are off: nothing is recorded or sent.</summary>
    public static class Analytics
    {
    }
}

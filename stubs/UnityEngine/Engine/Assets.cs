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
        public byte[] bytes => (byte[])m_Bytes.Clone();
        public long dataSize => m_Bytes.Length;

        public override string ToString() => text;
    }

    public class AssetBundle : Object
    {
        private AssetBundle() { }

        public bool isStreamedSceneAssetBundle => false;

        public static AssetBundle LoadFromFile(string path) => null;
        public static AssetBundle LoadFromFile(string path, uint crc) => null;
        public static AssetBundle LoadFromMemory(byte[] binary) => null;

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => AssetBundleCreateRequest.Failed();
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc) => AssetBundleCreateRequest.Failed();
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) => AssetBundleCreateRequest.Failed();

        public static AssetBundle[] GetAllLoadedAssetBundles() => new AssetBundle[0];
        public static void UnloadAllAssetBundles(bool unloadAllObjects) { }

        public bool Contains(string name) => false;
        public string[] GetAllAssetNames() => new string[0];
        public string[] GetAllScenePaths() => new string[0];

        public Object LoadAsset(string name) => null;
        public Object LoadAsset(string name, Type type) => null;
        public T LoadAsset<T>(string name) where T : Object => null;
        public Object[] LoadAllAssets() => new Object[0];
        public T[] LoadAllAssets<T>() where T : Object => new T[0];

        public AssetBundleRequest LoadAssetAsync(string name) => AssetBundleRequest.Empty();
        public AssetBundleRequest LoadAssetAsync(string name, Type type) => AssetBundleRequest.Empty();
        public AssetBundleRequest LoadAssetAsync<T>(string name) => AssetBundleRequest.Empty();
        public AssetBundleRequest LoadAllAssetsAsync() => AssetBundleRequest.Empty();

        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset => null;
        public Object[] allAssets => new Object[0];

        internal static AssetBundleRequest Empty()
        {
            var request = new AssetBundleRequest();
            request.Finish();
            return request;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle => null;

        internal static AssetBundleCreateRequest Failed()
        {
            var request = new AssetBundleCreateRequest();
            request.Finish();
            return request;
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0, NotInitialized = 1, AnalyticsDisabled = 2 }

    /// <summary>Analytics are off: nothing is recorded or sent.</summary>
    public static class Analytics
    {
        public static bool enabled { get; set; }
        public static bool limitUserTracking { get; set; } = true;
        public static bool deviceStatsEnabled { get; set; }

        public static AnalyticsResult CustomEvent(string customEventName) => AnalyticsResult.AnalyticsDisabled;
        public static AnalyticsResult CustomEvent(string customEventName, System.Collections.Generic.IDictionary<string, object> eventData) => AnalyticsResult.AnalyticsDisabled;
        public static AnalyticsResult FlushEvents() => AnalyticsResult.AnalyticsDisabled;
    }
}

// Stand-in for UnityEngine asset containers: TextAsset (its text), AssetBundle and its requests (no bundle can be loaded here: loads answer null), UnityEngine.Analytics (no-op).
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

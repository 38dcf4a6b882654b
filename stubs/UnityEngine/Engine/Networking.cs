// Stand-in for UnityEngine.Networking (UnityWebRequest and friends): there is no network here, so every request ends at once with a connection error, but for an asset bundle file the start registered (AssetBundle.Register).
using System;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        internal AssetBundle m_Bundle;

        /// <summary>The bundle read, or null when the request failed (no such file).</summary>
        public static AssetBundle GetContent(UnityWebRequest www) => (www.m_DownloadHandler as DownloadHandlerAssetBundle)?.m_Bundle;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        internal readonly DownloadHandler m_DownloadHandler;
        private readonly string m_Url;
        private bool m_Done;

        internal UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            m_Url = url;
            m_DownloadHandler = downloadHandler;
        }

        public bool isNetworkError { get; private set; }
        public bool isHttpError => false;
        public string error { get; private set; }

        /// <summary>Ends at once: a registered bundle file is read; else, as for no network or a missing file, a connection error.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (!(m_DownloadHandler is DownloadHandlerAssetBundle bundle && m_Url.StartsWith("file://") && (bundle.m_Bundle = AssetBundle.Open(m_Url)) != null))
            {
                isNetworkError = true;
                error = "Cannot connect to destination host";
            }
            m_Done = true;
            var op = new UnityWebRequestAsyncOperation();
            op.Finish();
            return op;
        }

        public void Abort()
        {
            if (m_Done) return;
            isNetworkError = true;
            error = "Request aborted";
            m_Done = true;
        }

        public void Dispose() { m_DownloadHandler?.Dispose(); }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) => new UnityWebRequest(uri, new DownloadHandlerAssetBundle());
    }
}

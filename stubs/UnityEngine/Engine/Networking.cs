// Stand-in for UnityEngine.Networking (UnityWebRequest and friends): there is no network here, so every request ends at once with a connection error.
using System;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        /// <summary>No bundle can be downloaded here.</summary>
        public static AssetBundle GetContent(UnityWebRequest www) => null;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        private readonly DownloadHandler m_DownloadHandler;
        private bool m_Done;

        internal UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            m_DownloadHandler = downloadHandler;
        }

        public bool isNetworkError { get; private set; }
        public bool isHttpError => false;
        public string error { get; private set; }

        /// <summary>Ends at once: no network, so the result is a connection error.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            isNetworkError = true;
            error = "Cannot connect to destination host";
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

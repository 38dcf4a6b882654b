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
        internal DownloadHandlerAssetBundle(string url, uint crc) { }

        public static AssetBundle GetContent(UnityWebRequest www) => null;
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] data { get; set; }
        public virtual void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest webRequest { get; set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        internal const string kHttpVerbGET = "GET";

        internal string url { get; set; }
        internal string method { get; set; } = kHttpVerbGET;
        internal bool disposeDownloadHandlerOnDispose { get; set; } = true;
        internal bool disposeUploadHandlerOnDispose { get; set; } = true;
        internal DownloadHandler downloadHandler { get; set; }
        internal UploadHandler uploadHandler { get; set; }
        internal Result result { get; private set; } = Result.InProgress;
        internal bool isDone { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public string error { get; private set; }
        internal long responseCode { get; private set; }

        internal UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        /// <summary>Ends at once: no network, so the result is a connection error.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            result = Result.ConnectionError;
            error = "Cannot connect to destination host";
            responseCode = 0;
            isDone = true;
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            op.Finish();
            return op;
        }

        public void Abort()
        {
            if (isDone) return;
            result = Result.ConnectionError;
            error = "Request aborted";
            isDone = true;
        }

        public void Dispose()
        {
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) => GetAssetBundle(uri, 0u);

        internal static UnityWebRequest GetAssetBundle(string uri, uint crc)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, crc), null);
        }
    }
}

// Stand-in for UnityEngine.Networking.UnityWebRequest: file:// URLs and local paths are read for real;
// there is no network, so any other URL fails with a connection error.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data => m_Data;
        public string text => m_Data == null ? null : Encoding.UTF8.GetString(m_Data);
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public float downloadProgress => isDone ? 1f : 0f;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };

        /// <summary>
        /// Headers are ignored here, and GetResponseHeader always gives null, unlike Unity, which
        /// sends request headers and reports response headers.
        /// </summary>
        public void SetRequestHeader(string name, string value) { }
        public string GetResponseHeader(string name) => null;

        /// <summary>
        /// The request finishes before this returns, so the request and its operation are already
        /// done; in Unity a request completes over later frames.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            string path = null;
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = new Uri(url).LocalPath;
            else if (url != null && !url.Contains("://")) path = url;
            if (path != null && File.Exists(path))
            {
                if (downloadHandler != null) downloadHandler.m_Data = File.ReadAllBytes(path);
                responseCode = 200;
                result = Result.Success;
            }
            else if (path != null)
            {
                error = "Cannot open file: " + path;
                result = Result.ConnectionError;
            }
            else
            {
                error = "Cannot connect to destination host";
                result = Result.ConnectionError;
            }
            if (downloadHandler != null) downloadHandler.isDone = true;
            isDone = true;
            op.Complete();
            return op;
        }

        public void Abort() { }
        public void Dispose() { }
    }
}

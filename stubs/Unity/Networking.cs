// Stand-in for the Unity engine's UnityEngine.Networking (UnityWebRequest, DownloadHandler(Buffer),
// UploadHandler(Raw), UnityWebRequestAsyncOperation): the request is really sent with HttpClient in
// the background; its operation is done when the reply has arrived.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] received;

        public string text => received == null ? null : Encoding.UTF8.GetString(received);
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UploadHandler
    {
        internal byte[] payload;

        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            payload = data;
        }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress = 0,
            Success = 1,
            ConnectionError = 2,
            ProtocolError = 3,
            DataProcessingError = 4,
        }

        /// <summary>
        /// Every request here gives up after 100 seconds, whereas Unity's timeout defaults to 0,
        /// meaning no limit, and can be set per request.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        private UnityWebRequestAsyncOperation operation;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone => operation != null && operation.isDone;

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        // Unity's old name for SendWebRequest.
        [Obsolete("Use SendWebRequest.")]
        public AsyncOperation Send() => SendWebRequest();

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call here returns the same operation and sends nothing, whereas Unity
            // throws an InvalidOperationException when a request is sent twice.
            if (operation == null)
            {
                operation = new UnityWebRequestAsyncOperation { webRequest = this };
                Task.Run(Perform);
            }
            return operation;
        }

        private async Task Perform()
        {
            try
            {
                using HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method ?? "GET"), url);
                string contentType = null;
                if (uploadHandler != null)
                {
                    msg.Content = new ByteArrayContent(uploadHandler.payload ?? new byte[0]);
                    contentType = uploadHandler.contentType;
                }
                foreach (var h in headers)
                {
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        contentType = h.Value;
                    }
                    else if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                    {
                        msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                if (msg.Content != null && contentType != null)
                {
                    msg.Content.Headers.Remove("Content-Type");
                    msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                using HttpResponseMessage response = await client.SendAsync(msg, CancellationToken.None).ConfigureAwait(false);
                byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                responseCode = (long)response.StatusCode;
                if (downloadHandler != null)
                {
                    downloadHandler.received = body;
                }
                if (responseCode >= 400)
                {
                    error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    result = Result.ProtocolError;
                }
                else
                {
                    result = Result.Success;
                }
            }
            catch (Exception e)
            {
                error = e is TaskCanceledException ? "Request timeout" : e.InnerException?.Message ?? e.Message;
                result = Result.ConnectionError;
            }
            operation.Complete();
        }

        /// <summary>
        /// Dispose does nothing in this stub, while Unity's Dispose frees the request's native
        /// resources and, by default, its download and upload handlers.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

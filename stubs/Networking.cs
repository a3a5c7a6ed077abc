// Stand-in for UnityEngine.Networking.UnityWebRequest, written from how src/ calls it
// (SC_AbTestingManager.cs: Get, SendWebRequest in a coroutine, isNetworkError, error,
// downloadHandler.text), not from the maker's code. The GET is real, done with HttpClient on a
// background task.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        /// <summary>The response body as text; null until the request has finished.</summary>
        public string text { get; internal set; }
    }

    /// <summary>Yielded from a coroutine: keeps waiting while the request is running.</summary>
    public class UnityWebRequestAsyncOperation : CustomYieldInstruction
    {
        public UnityWebRequest webRequest { get; }

        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public bool isDone => webRequest.isDone;

        public override bool keepWaiting => !webRequest.isDone;
    }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();

        private volatile bool done;
        private bool sent;

        public string url { get; }
        public string method { get; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public bool isDone => done;
        /// <summary>True when no HTTP response was received (DNS, connection, timeout).</summary>
        public bool isNetworkError { get; private set; }
        /// <summary>True when the server answered with a status of 400 or more.</summary>
        public bool isHttpError { get; private set; }
        public long responseCode { get; private set; }
        /// <summary>Null on success, otherwise a description of the failure.</summary>
        public string error { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (sent)
                throw new InvalidOperationException("UnityWebRequest has already been sent");
            sent = true;
            Task.Run(Run);
            return new UnityWebRequestAsyncOperation(this);
        }

        private async Task Run()
        {
            try
            {
                using (var request = new HttpRequestMessage(new HttpMethod(method), url))
                using (var response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    responseCode = (long)response.StatusCode;
                    downloadHandler.text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (responseCode >= 400)
                    {
                        isHttpError = true;
                        error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.GetBaseException().Message;
                if (downloadHandler.text == null) downloadHandler.text = "";
            }
            finally
            {
                done = true;
            }
        }

        public void Dispose() { }
    }
}

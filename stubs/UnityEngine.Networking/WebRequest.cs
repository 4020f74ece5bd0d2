// Stand-in for UnityEngine.Networking.UnityWebRequest, DownloadHandler, DownloadHandlerBuffer and UnityWebRequestAsyncOperation:
// real HTTP GET over HttpClient (and file:// reads), done during the frame the request is sent, so the returned operation is
// already done. A request that reaches no server sets isNetworkError and error.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        byte[] received = new byte[0];
        internal void Receive(byte[] data) { received = data ?? new byte[0]; }
        public string text
        {
            get
            {
                int skip = received.Length >= 3 && received[0] == 0xEF && received[1] == 0xBB && received[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(received, skip, received.Length - skip);
            }
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; }
        internal void Finish() { Complete(); }
    }

    public class UnityWebRequest
    {
        /// <summary>
        /// Every request gives up after 30 seconds with "Request timeout"; Unity's timeout defaults
        /// to 0, which sets no limit.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly string url;
        bool sent;

        UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };

        public DownloadHandler downloadHandler { get; set; }
        public bool isNetworkError { get; private set; }
        public string error { get; private set; }

        [Obsolete("use SendWebRequest")]
        public AsyncOperation Send()
        {
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; create a new one");
            sent = true;
            var op = new UnityWebRequestAsyncOperation(this);
            byte[] body = Fetch();
            if (!isNetworkError) downloadHandler?.Receive(body);
            op.Finish();
            return op;
        }

        byte[] Fetch()
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) return Fail("Cannot resolve destination host");
            if (uri.IsFile)
            {
                try { return File.ReadAllBytes(uri.LocalPath); }
                catch (IOException) { return Fail("Cannot connect to destination host"); }
                catch (UnauthorizedAccessException) { return Fail("Cannot connect to destination host"); }
            }
            try
            {
                // An error status such as 404 counts as success: its body reaches the handler and
                // no status is kept, unlike Unity, which sets responseCode and isHttpError.
                using (HttpResponseMessage response = client.GetAsync(uri).GetAwaiter().GetResult())
                    return response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
            }
            catch (HttpRequestException e)
            {
                bool unknownHost = e.InnerException is SocketException s && s.SocketErrorCode == SocketError.HostNotFound;
                return Fail(unknownHost ? "Cannot resolve destination host" : "Cannot connect to destination host");
            }
            catch (TaskCanceledException) { return Fail("Request timeout"); }
        }

        byte[] Fail(string message)
        {
            isNetworkError = true;
            error = message;
            return null;
        }
    }
}

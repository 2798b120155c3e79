/*
 * Fetches JSON text over HTTP with an HttpClient passed in, which this class then disposes.
 * ReadJsonDataAsync joins baseUrl and filePath and returns the body on success. It returns an
 * empty string when the request is cancelled or times out, and wraps any other failure in a new
 * exception.
 */
using System.Net.Http;
using System.Threading.Tasks;

#pragma warning disable
namespace QuaviTra.NetStd.Communication.Protocol.Ethernet
{
    public class EthernetProtocol : IEthernetProtocol, System.IDisposable
    {
        private readonly HttpClient _client;
        private readonly object _comunicationLock = new object();
        private bool _disposedValue;

        public EthernetProtocol(HttpClient client)
        {
            _client = client;
        }

        public void CancelPendingRequests() => _client?.CancelPendingRequests();

        public async System.Threading.Tasks.Task<string> ReadJsonDataAsync(string baseUrl, string filePath)
        {
            // Plain concatenation with no separator inserted, so baseUrl must already end with the
            // slash.
            string url = baseUrl + filePath;
            string result = string.Empty;

            try
            {
                using (var response = await _client.GetAsync(url))
                {
                    // EnsureSuccessStatusCode throws on a non-success status, and that error is
                    // wrapped by the general catch below.
                    using (var msg = response.EnsureSuccessStatusCode())
                    {
                        result = await msg.Content.ReadAsStringAsync();
                    }
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException) { }
            catch (System.Exception ex)
            {
                throw new System.Exception("Error on ReadJsonDataAsync", ex);
            }

            return result;
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    // Pending requests are cancelled before the client is disposed, because the
                    // client is disposed here even though it was supplied from outside.
                    _client?.CancelPendingRequests();
                    _client?.Dispose();
                }
                _disposedValue = true;
            }
        }
    }
}

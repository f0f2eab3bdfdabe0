/*
 * Sends JSON requests over HTTP synchronously and turns the answers into objects. Get and Post
 * build a request from the base URL plus a path. Send then adds the bearer token when one is set,
 * applies the instance's timeout and deserializes the body. An HTTP error status, or a host that
 * cannot be reached, becomes a RestClientException carrying the status, or 0.
 */
using System;
using System.Net.Http;
using System.Text.Json;

namespace VALNEVIK.Huxley.Utilities.RestClient
{
    /// <summary>JSON over HTTP to one of the maker's cloud services.</summary>
    public class RestClient
    {
        /// <summary>
        /// Every instance shares this client, so the token and the timeout go on each request
        /// rather than on the client.
        /// </summary>
        private static readonly HttpClient HttpClient = new HttpClient();

        private readonly string baseUrl;
        private readonly TimeSpan timeout;

        public RestClient(string baseUrl, int timeoutSeconds = 30)
        {
            // Trailing slashes are removed, so paths should start with "/": a base of "…/api/" and
            // a path of "/items" give "…/api/items".
            this.baseUrl = baseUrl.TrimEnd('/');
            this.timeout = TimeSpan.FromSeconds(timeoutSeconds);
        }

        /// <summary>The signed-in user's token, sent as the bearer token of the Authorization header when set.</summary>
        public string AuthenticationToken { get; set; }

        public T Get<T>(string path)
        {
            return this.Send<T>(new HttpRequestMessage(HttpMethod.Get, this.baseUrl + path));
        }

        public T Post<T>(string path, object body)
        {
            return this.Send<T>(new HttpRequestMessage(HttpMethod.Post, this.baseUrl + path)
            {
                Content = new StringContent(JsonSerializer.Serialize(body), System.Text.Encoding.UTF8, "application/json")
            });
        }

        private T Send<T>(HttpRequestMessage request)
        {
            if (!string.IsNullOrEmpty(this.AuthenticationToken))
            {
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", this.AuthenticationToken);
            }

            try
            {
                // The timeout starts counting here. Send reads the whole body before returning by
                // default, so the timeout covers the download too. Its cancellation is not an
                // HttpRequestException, so the catch below does not turn it into a
                // RestClientException.
                using (var cancellation = new System.Threading.CancellationTokenSource(this.timeout))
                using (var response = HttpClient.Send(request, cancellation.Token))
                {
                    var body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new RestClientException((int)response.StatusCode, request.RequestUri + " answered " + (int)response.StatusCode + ": " + body);
                    }

                    // An empty body, as with a 204 answer, gives default(T): null for classes, 0
                    // for numbers.
                    return string.IsNullOrEmpty(body) ? default(T) : JsonSerializer.Deserialize<T>(body);
                }
            }
            catch (HttpRequestException ex)
            {
                // Only the message of the underlying exception is kept.
                throw new RestClientException(0, request.RequestUri + " could not be reached: " + ex.Message);
            }
        }
    }

    public class RestClientException : Exception
    {
        public RestClientException(int statusCode, string message) : base(message)
        {
            this.StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }
}

/*
 * Holds a request timeout in seconds and a URL, both fixed at construction.
 */
namespace VALNEVIK.Huxley.Utilities.Http
{
    public class HttpRequestSetting
    {
        public HttpRequestSetting(int timeoutSeconds, string url)
        {
            this.TimeoutSeconds = timeoutSeconds;
            this.Url = url;
        }

        public int TimeoutSeconds { get; }

        public string Url { get; }
    }
}

// Stand-in for the Trinity SDK (VALNEVIK.Trinity.SDK): the client configuration and the kinds of document URI.
using System;

namespace VALNEVIK.Trinity.SDK
{
    public interface ITrinityConfiguration
    {
        string DeveloperKey { get; }

        string ApiUrl { get; }

        int RetryCount { get; }

        int ItemListRequestLimit { get; }

        TimeSpan? RequestTimeout { get; }
    }

    public class TrinityConfiguration : ITrinityConfiguration
    {
        public TrinityConfiguration(string developerKey, string apiUrl, int retryCount, int itemListRequestLimit, TimeSpan? requestTimeout = null)
        {
            this.DeveloperKey = developerKey;
            this.ApiUrl = apiUrl;
            this.RetryCount = retryCount;
            this.ItemListRequestLimit = itemListRequestLimit;
            this.RequestTimeout = requestTimeout;
        }

        public string DeveloperKey { get; }

        public string ApiUrl { get; }

        public int RetryCount { get; }

        public int ItemListRequestLimit { get; }

        public TimeSpan? RequestTimeout { get; }
    }

    public enum UriType
    {
        Thumbnail,
        Document
    }
}

using System;
using System.Collections.Generic;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services.FeatureToggle
{
    /// <summary>
    /// Clients of the feature-flag service, at the URL of the FEATURE_FLAG_SERVICE_URL setting (environment). Without
    /// that setting no feature is known.
    /// </summary>
    public class FeatureFlagClientFactory
    {
        public const string ServiceUrlSetting = "FEATURE_FLAG_SERVICE_URL";

        public static FeatureFlagClientFactory Instance { get; } = new FeatureFlagClientFactory();

        public FeatureFlagClient Create(string identifier, bool isCloudCompanyFile)
        {
            return new FeatureFlagClient(Environment.GetEnvironmentVariable(ServiceUrlSetting), identifier, isCloudCompanyFile);
        }
    }

    public class FeatureFlagClient
    {
        private readonly string serviceUrl;
        private readonly string identifier;
        private readonly bool isCloudCompanyFile;

        public FeatureFlagClient(string serviceUrl, string identifier, bool isCloudCompanyFile)
        {
            this.serviceUrl = serviceUrl;
            this.identifier = identifier;
            this.isCloudCompanyFile = isCloudCompanyFile;
        }

        /// <summary>The attributes of the feature for this client's identifier, or null when the service does not know it.</summary>
        public IDictionary<string, object> GetFeature(string key)
        {
            if (string.IsNullOrEmpty(this.serviceUrl))
            {
                return null;
            }

            return new Huxley.Utilities.RestClient.RestClient(this.serviceUrl).Get<Dictionary<string, object>>(
                "/features/" + Uri.EscapeDataString(key) + "?identifier=" + Uri.EscapeDataString(this.identifier) + "&isCloud=" + this.isCloudCompanyFile);
        }
    }
}

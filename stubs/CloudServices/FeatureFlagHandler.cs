// Stand-in for the feature-flag service: the attributes of each feature, set per identifier (data file), answered from that state.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;

namespace VALNEVIK.CloudServices.Stubs
{
    public class FeatureFlagHandler : IServiceHandler
    {
        private readonly ConcurrentDictionary<(string Identifier, string Feature), IDictionary<string, object>> features =
            new ConcurrentDictionary<(string, string), IDictionary<string, object>>();

        public string PathPrefix
        {
            get { return "/features/"; }
        }

        public void SetFeature(string identifier, string feature, IDictionary<string, object> attributes)
        {
            this.features[(identifier, feature)] = attributes;
        }

        /// <summary>GET /features/{feature}?identifier=…: the feature's attributes for that identifier, or null.</summary>
        public (int StatusCode, string Body) Handle(string method, string path, IDictionary<string, string> query, string body)
        {
            var feature = Uri.UnescapeDataString(path.Substring(this.PathPrefix.Length));
            query.TryGetValue("identifier", out var identifier);
            this.features.TryGetValue((identifier ?? string.Empty, feature), out var attributes);
            return (200, JsonSerializer.Serialize(attributes));
        }
    }
}

/*
 * Reads or regenerates the unique email address Trinity holds for the current data file. Each
 * method builds its own Trinity client from the context's developer key, API URL and licence Guid,
 * calls one API method and returns its string unchanged. No state is kept between calls beyond the
 * client factory.
 */
using System;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.Utilities.State;
using VALNEVIK.Trinity.SDK;
using VALNEVIK.Trinity.SDK.Services;

namespace VALNEVIK.ARLive.Services.ContainerServices.SmartBills
{
    public class UniqueEmailQueryService
    {
        private readonly Func<ITrinityConfiguration, Guid, ITrinityApiClient> _createTrinityClientFunc;

        /// <summary>
        /// A null factory falls back to a real TrinityApiClient, so tests can inject a fake.
        /// </summary>
        public UniqueEmailQueryService(Func<ITrinityConfiguration, Guid, ITrinityApiClient> createTrinityClientFunc = null)
        {
            _createTrinityClientFunc = createTrinityClientFunc ?? ((config, guid) => new TrinityApiClient(config, guid));
        }

        public string GetUniqueEmail(IExecutionContext executionContext)
        {
            string apiKey = executionContext.Configuration.TrinityConfigurationSettings.TrinityApiDeveloperKey;
            string apiUrl = executionContext.Configuration.TrinityConfigurationSettings.TrinityApiUrl;
            const int maxAttempts = 3;
            const int delayMs = 100;
            // Up to 3 attempts with a 100 ms delay are allowed, and the timeout comes from
            // settings or defaults to 120 seconds.
            var trinityConfiguration = new TrinityConfiguration(apiKey, apiUrl, maxAttempts, delayMs, executionContext.Configuration.TrinityConfigurationSettings.RequestTimeout ?? TimeSpan.FromSeconds(120));
            // DataFileGuid.Value throws InvalidOperationException when the licence has no
            // data-file Guid.
            ITrinityApiClient client = _createTrinityClientFunc(trinityConfiguration, executionContext.Licence.DataFileGuid.Value);

            return client.GetUniqueEmail();
        }

        public string RegenerateUniqueEmail(IExecutionContext executionContext)
        {
            string apiKey = executionContext.Configuration.TrinityConfigurationSettings.TrinityApiDeveloperKey;
            string apiUrl = executionContext.Configuration.TrinityConfigurationSettings.TrinityApiUrl;
            const int maxAttempts = 3;
            const int delayMs = 100;
            // Only the key, URL, attempts and delay are passed here, so the RequestTimeout setting
            // does not apply to regeneration.
            var trinityConfiguration = new TrinityConfiguration(apiKey, apiUrl, maxAttempts, delayMs);
            ITrinityApiClient client = _createTrinityClientFunc(trinityConfiguration, executionContext.Licence.DataFileGuid.Value);

            return client.RegenerateUniqueEmail();
        }
    }
}

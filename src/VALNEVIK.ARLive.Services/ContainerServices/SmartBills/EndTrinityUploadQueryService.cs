/*
 * Finishes an S3 upload through the Trinity API and returns the resulting in-tray document.
 * EndS3DocumentUpload builds a client per call from the execution context's settings and licence.
 * It then ends the upload, fetches the thumbnail URI for the new id and hands both to
 * ContractsToEntitiesMapper.
 */
using System;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Utilities.State;
using VALNEVIK.Trinity.SDK;
using VALNEVIK.Trinity.SDK.Services;

namespace VALNEVIK.ARLive.Services.ContainerServices.SmartBills
{
    public class EndTrinityUploadQueryService
    {
        private readonly Func<ITrinityConfiguration, Guid, ITrinityApiClient> _createTrinityClientFunc;

        /// <summary>
        /// A null factory falls back to constructing a real TrinityApiClient, so tests can pass a
        /// factory that returns a fake.
        /// </summary>
        public EndTrinityUploadQueryService(Func<ITrinityConfiguration, Guid, ITrinityApiClient> createTrinityClientFunc = null)
        {
            _createTrinityClientFunc = createTrinityClientFunc ?? ((config, guid) => new TrinityApiClient(config, guid));
        }

        public IDocument EndS3DocumentUpload(IExecutionContext executionContext, string key, string filename)
        {
            string apiKey = executionContext.Configuration.TrinityConfigurationSettings.TrinityApiDeveloperKey;
            string apiUrl = executionContext.Configuration.TrinityConfigurationSettings.TrinityApiUrl;
            const int maxAttempts = 3;
            const int delayMs = 100;
            // Calls are tried up to 3 times with a 100 ms delay between attempts. The timeout
            // comes from settings, or is 120 seconds when RequestTimeout is null.
            var trinityConfiguration = new TrinityConfiguration(apiKey, apiUrl, maxAttempts, delayMs, executionContext.Configuration.TrinityConfigurationSettings.RequestTimeout ?? TimeSpan.FromSeconds(120));
            // DataFileGuid.Value throws InvalidOperationException when the licence has no
            // data-file Guid.
            ITrinityApiClient client = _createTrinityClientFunc(trinityConfiguration, executionContext.Licence.DataFileGuid.Value);

            var response = client.EndUploadToS3(key, filename);
            // The thumbnail lookup needs response.Id, so it must run after EndUploadToS3 returns.
            var thumbnailUri = client.GetUri(response.Id, UriType.Thumbnail);

            return ContractsToEntitiesMapper.MapEndUploadResultToInTrayDocument(response, thumbnailUri);
        }
    }
}

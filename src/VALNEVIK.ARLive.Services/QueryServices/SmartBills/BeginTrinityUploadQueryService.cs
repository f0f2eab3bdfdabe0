/*
 * Starts a document upload to S3 through the Trinity API for the current data file. It builds a
 * Trinity configuration from the execution context, creates a client with the stored factory and
 * maps the response into upload info.
 */
using System;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.Services.ContainerServices.SmartBills;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Trinity.SDK;
using VALNEVIK.Trinity.SDK.Services;

namespace VALNEVIK.ARLive.Services.QueryServices.SmartBills
{
    public class BeginTrinityUploadQueryService  
    {
        private readonly Func<ITrinityConfiguration, Guid, ITrinityApiClient> _createTrinityClientFunc;

        /// <summary>
        /// A null factory falls back to constructing a TrinityApiClient; passing one replaces how
        /// the client is made.
        /// </summary>
        public BeginTrinityUploadQueryService(Func<ITrinityConfiguration, Guid, ITrinityApiClient> createTrinityClientFunc = null)
        {
            _createTrinityClientFunc = createTrinityClientFunc ?? ((config, guid) => new TrinityApiClient(config, guid));
        }
        public IInTrayDocumentUploadToS3Info BeginS3Upload(IExecutionContext executionContext)
        {
            // Without a licence or a data file guid no client can be made, so this throws
            // InvalidDataFileGuid before reading any configuration.
            if (executionContext.Licence?.DataFileGuid == null)
            {
                throw new HuxleyApplicationException(ExceptionCodes.InvalidDataFileGuid);
            }

            // A retry count of 3 and a list limit of 100 are fixed here rather than read from
            // configuration.
            var trinityConfiguration = new TrinityConfiguration(
                executionContext.Configuration.TrinityConfigurationSettings.TrinityApiDeveloperKey,
                executionContext.Configuration.TrinityConfigurationSettings.TrinityApiUrl,
                retryCount: 3,
                itemListRequestLimit: 100,
                requestTimeout: executionContext.Configuration.TrinityConfigurationSettings.RequestTimeout ?? TimeSpan.FromSeconds(120)); // Default 120s


            var trinityClient = _createTrinityClientFunc(trinityConfiguration, executionContext.Licence.DataFileGuid.Value);

            var createS3UrlResponse = trinityClient.BeginUploadToS3();
            return ContractsToEntitiesMapper.MapToS3UploadInfo(createS3UrlResponse);
        }
    }
}

/*
 * Serves document metadata and download URLs from Trinity. Metadata requests go to a new
 * TrinityMetadataService built from the stored linked document service and client factory.
 * Download URLs come from a client that the factory creates with settings read from the execution
 * context.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.API.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SmartBills;
using VALNEVIK.Trinity.SDK;
using VALNEVIK.Trinity.SDK.Services;

namespace VALNEVIK.ARLive.Services.QueryServices.SmartBills
{
    public class MetadataQueryService : IMetadataQueryService
    {
        private readonly ILinkedDocumentService _linkedDocumentService;
        private readonly Func<ITrinityConfiguration, Guid, ITrinityApiClient> _trinityApiFactory;

        /// <summary>
        /// Wires the default LinkedDocumentService and a factory that creates TrinityApiClient
        /// instances.
        /// </summary>
        public MetadataQueryService() : this(
            new LinkedDocumentService(),
            (config, dataFileGuid) => new TrinityApiClient(config, dataFileGuid))
        {
        }

        /// <summary>
        /// Lets callers supply their own linked document service and client factory; both are
        /// stored as given.
        /// </summary>
        public MetadataQueryService(
            ILinkedDocumentService linkedDocumentService,
            Func<ITrinityConfiguration, Guid, ITrinityApiClient> trinityApiFactory)
        {
            _linkedDocumentService = linkedDocumentService;
            _trinityApiFactory = trinityApiFactory;
        }

        /// <summary>
        /// A new TrinityMetadataService is created per call and shares this instance's
        /// dependencies.
        /// </summary>
        public GetDocumentMetadataResponse GetDocumentMetadata(
            IExecutionContext executionContext,
            IEnumerable<string> documentIds)
        {
            return new TrinityMetadataService(
                    linkedDocumentService: _linkedDocumentService,
                    trinityApiFactory: _trinityApiFactory)
                .GetInTrayDocuments(executionContext, documentIds);
        }

        public string GetDownloadUrl(IExecutionContext executionContext, string documentId)
        {

            // Uses 3 retries, a list limit of 100 and 120 seconds when RequestTimeout is unset.
            // Licence.DataFileGuid must be set, since reading .Value on a null guid throws.
            var trinityApiClient = _trinityApiFactory(
                new TrinityConfiguration(
                    executionContext.Configuration.TrinityConfigurationSettings.TrinityApiDeveloperKey,
                    executionContext.Configuration.TrinityConfigurationSettings.TrinityApiUrl,
                    retryCount: 3,
                    itemListRequestLimit: 100,
                    requestTimeout: executionContext.Configuration.TrinityConfigurationSettings.RequestTimeout ?? TimeSpan.FromSeconds(120)),
                executionContext.Licence.DataFileGuid.Value);

            // Requests a Document-type URI for the id and returns it as is.
            return trinityApiClient.GetUri(documentId, UriType.Document);
        }
    }
}

/*
 * Fetches metadata for a set of document ids from the Trinity API and maps each result to an
 * in-tray document, returning an empty response for no ids and a flagged response, not an
 * exception, when the call or mapping fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.API.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SmartBills;
using VALNEVIK.ARLive.Services.ContainerServices.SmartBills;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using VALNEVIK.Trinity.SDK;
using VALNEVIK.Trinity.SDK.Services;

namespace VALNEVIK.ARLive.Services
{
    public class TrinityMetadataService : ITrinityMetadataService
    {
        /// <summary>
        /// Builds a client from the configuration and data-file Guid; the parameterless constructor
        /// supplies one that creates a TrinityApiClient.
        /// </summary>
        private readonly Func<ITrinityConfiguration, Guid, ITrinityApiClient> _trinityApiFactory;
        private readonly ILinkedDocumentService _linkedDocumentService;
        private readonly ILogger _logger;

        public TrinityMetadataService()
            : this(new LinkedDocumentService(), (config, dataFileGuid) => new TrinityApiClient(config, dataFileGuid), LogManager.GetCurrentClassLogger())
        {
        }

        public TrinityMetadataService(ILinkedDocumentService linkedDocumentService, Func<ITrinityConfiguration, Guid, ITrinityApiClient> trinityApiFactory)
            : this(linkedDocumentService, trinityApiFactory, LogManager.GetCurrentClassLogger())
        {
        }

        public TrinityMetadataService(ILinkedDocumentService linkedDocumentService, Func<ITrinityConfiguration, Guid, ITrinityApiClient> trinityApiFactory, ILogger logger)
        {
            _linkedDocumentService = linkedDocumentService;
            _trinityApiFactory = trinityApiFactory;
            _logger = logger;
        }

        public GetDocumentMetadataResponse GetInTrayDocuments(IExecutionContext executionContext, IEnumerable<string> documentIds)
        {
            var response = new GetDocumentMetadataResponse();

            // Materialised once so the ids are enumerated a single time for the emptiness check,
            // the API call and the error message.
            var docIds = documentIds.ToArray();

            // Returns before reading configuration or creating a client; Documents stays empty and
            // the error flag stays unset.
            if (!docIds.Any())
            {
                return response;
            }

            var trinityConfig = _linkedDocumentService.GetTrinityConfiguration(executionContext);
            // A licence without a data-file Guid passes Guid.Empty to the factory.
            ITrinityApiClient trinityApi = _trinityApiFactory(trinityConfig, executionContext.Licence.DataFileGuid ?? Guid.Empty);
            try
            {
                // Select is lazy, so mapping runs during AddRange inside the try and its
                // exceptions are caught too.
                var inTrayDocuments = trinityApi
                    .Metadata(docIds, false)
                    .Select(ContractsToEntitiesMapper.MapToInTrayDocument);

                response.Documents.AddRange(inTrayDocuments);
            }
            catch (Exception ex)
            {
                // Ids are comma-joined, so "a" and "b" log as "a,b"; callers must check the flag,
                // since the method still returns normally.
                _logger.ErrorException($"Could not get metadata for document(s) '{string.Join(",", docIds)}' from Trinity", ex);
                response.ErrorGettingDocumentMetadata = true;
            }

            return response;
        }
    }
}

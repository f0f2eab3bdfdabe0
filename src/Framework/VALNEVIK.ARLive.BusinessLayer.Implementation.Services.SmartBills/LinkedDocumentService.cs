using System;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.BusinessLayer.API.Services;
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.ARLive.BusinessOperations.Operations.SmartBills;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.Trinity.SDK;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SmartBills
{
    /// <summary>
    /// Adds the operations on linked documents (the company file's records of Trinity documents) to a business
    /// operation tree. The Trinity calls are run by ExternalServiceOperationMappingVisitor and InTrayVisitor.
    /// </summary>
    public class LinkedDocumentService : ILinkedDocumentService
    {
        public ITrinityConfiguration GetTrinityConfiguration(IExecutionContext executionContext)
        {
            var settings = executionContext.Configuration.TrinityConfigurationSettings;
            return new TrinityConfiguration(settings.TrinityApiDeveloperKey, settings.TrinityApiUrl, retryCount: 3, itemListRequestLimit: 100,
                requestTimeout: settings.RequestTimeout ?? TimeSpan.FromSeconds(120));
        }

        /// <summary>Deletes the document in Trinity, then its rows in the company file (found by DeleteLinkedDocumentDatabaseVisitor).</summary>
        public Tree<IBusinessOperation> AddDeleteTrinityDocumentOperation(Tree<IBusinessOperation> businessOperationTree,
            ITrinityConfiguration trinityConfiguration, Guid dataFileGuid, Guid documentId)
        {
            businessOperationTree.AddChild(new DeleteTrinityDocumentBusinessOperation(trinityConfiguration, dataFileGuid, documentId))
                .AddChild(new DeleteBusinessOperation<ILinkedDocument>(new LinkedDocumentEntity { DocumentId = documentId, IsNew = false }));
            return businessOperationTree;
        }

        /// <summary>Records the document; SaveLinkedDocumentIfNotExistsDatabaseVisitor drops it when the file has it already.</summary>
        public Tree<IBusinessOperation> AddInsertLinkedDocumentOperation(Tree<IBusinessOperation> businessOperationTree,
            ITrinityConfiguration trinityConfiguration, Guid dataFileGuid, ILinkedDocument linkedDocument)
        {
            businessOperationTree.AddChild(new InsertBusinessOperation<ILinkedDocument>(new LinkedDocumentEntity
            {
                DocumentId = linkedDocument.DocumentId,
                BusinessEventLifecycleUid = linkedDocument.BusinessEventLifecycleUid
            }));
            return businessOperationTree;
        }

        /// <summary>Fetches the bills received since the last request; each becomes an unlinked document of the file.</summary>
        public Tree<IBusinessOperation> AddRetrieveTrinityDocumentsBusinessOperation(Tree<IBusinessOperation> businessOperationTree,
            ITrinityConfiguration trinityConfiguration, Guid dataFileGuid, DateTime? lastRequest)
        {
            businessOperationTree.AddChild(new RetrieveTrinityDocumentsBusinessOperation(trinityConfiguration, dataFileGuid, lastRequest));
            return businessOperationTree;
        }

        public Tree<IBusinessOperation> AddUpdateLinkedDocumentOperation(Tree<IBusinessOperation> businessOperationTree,
            ITrinityConfiguration trinityConfiguration, Guid dataFileGuid, ILinkedDocument linkedDocument)
        {
            businessOperationTree.AddChild(new UpdateInTrayDocumentBusinessOperation(trinityConfiguration, dataFileGuid, linkedDocument));
            return businessOperationTree;
        }
    }
}

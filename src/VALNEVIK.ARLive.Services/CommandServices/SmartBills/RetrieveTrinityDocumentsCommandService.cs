/*
 * Retrieves Trinity documents by adding a retrieval business operation built from the company
 * setting SmartBillsLastRequest, the Trinity configuration and the licence's data-file GUID. The
 * container's contents are never read, so validation always passes and the result is always the
 * default. Business operations also get an external-service mapping visitor. Database operations
 * get SaveLinkedDocumentIfNotExistsDatabaseVisitor, the same visitor the insert service uses.
 */
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.CommandServices.SmartBills;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SmartBills;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.DatabaseOperationProcessor.LLBLGen;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using System;
using System.Collections.Generic;

namespace VALNEVIK.ARLive.Services.CommandServices.SmartBills
{
    public class RetrieveTrinityDocumentsCommandService
        : ContainerService<ILinkedDocumentContainer, IContainerResult>, IRetrieveTrinityDocumentsCommandService
    {
        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(
            Tree<IBusinessOperation> businessOperationTree,
            ILinkedDocumentContainer container)
        {
            var linkedDocumentService = new LinkedDocumentService();
            // The last-request timestamp comes from the company settings on the tree, not from the
            // container, and is passed on unchanged.
            var lastDateTimeRequestTrinityDocs = businessOperationTree.GetCompanySettings().SmartBillsLastRequest;

            var executionContext = businessOperationTree.GetExecutionContext();
            var trinityConfiguration = linkedDocumentService.GetTrinityConfiguration(executionContext);
            // If the licence has no data-file GUID, Guid.Empty is used.
            var datafileGuid = executionContext.Licence.DataFileGuid ?? Guid.Empty;

            return linkedDocumentService.AddRetrieveTrinityDocumentsBusinessOperation(businessOperationTree,
                trinityConfiguration, datafileGuid, lastDateTimeRequestTrinityDocs);
        }

        /// <summary>
        /// Always true, because BuildBusinessOperationTree never touches the container.
        /// </summary>
        protected override bool ValidateContainer(ILinkedDocumentContainer container)
        {
            return true;
        }

        protected override IContainerResult ValidateBusinessOperations(IScopedDictionary context, ILinkedDocumentContainer container)
        {
            return GetDefaultContainerResult();
        }

        /// <summary>
        /// No entity data is mapped; callers only ever see the default result.
        /// </summary>
        protected override IContainerResult MapBusinessEntityToResult(ILinkedDocumentContainer container, IScopedDictionary entity, IExecutionContext executionContext)
        {
            return GetDefaultContainerResult();
        }

        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            var visitors = base.BusinessOperationTreeVisitors();

            // This is the same mapping visitor the delete service adds, appended after the base
            // visitors.
            visitors.Add(() => new ExternalServiceOperationMappingVisitor());

            return visitors;
        }
        public override IList<Func<IVisitor<IDatabaseCommandOperation>>> DatabaseOperationTreeVisitors(IExecutionContext executionContext, IScopedDictionary scope, Tree<IDatabaseCommandOperation> databaseOperationTree)
        {
            var visitors = base.DatabaseOperationTreeVisitors(executionContext, scope, databaseOperationTree);

            // Appended after the base database visitors and built with this call's execution
            // context.
            visitors.Add(() => new SaveLinkedDocumentIfNotExistsDatabaseVisitor(executionContext));

            return visitors;
        }
    }
}

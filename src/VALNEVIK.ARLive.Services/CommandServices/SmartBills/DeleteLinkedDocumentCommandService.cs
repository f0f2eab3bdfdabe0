/*
 * Deletes a linked document by having LinkedDocumentService add a delete operation to the business
 * operation tree, keyed only by the container's DocumentId and given the Trinity configuration and
 * the licence's data-file GUID. When the tree is created, a lazily run lookup of the stored linked
 * document is put in the tree's scope under ScopedValues.LinkedDocument.
 * ValidateBusinessOperations reads that scoped value back and turns a missing document into
 * validation error 6115. Two visitors are added to the base lists: one maps external service
 * operations, and one handles the database side of the delete.
 */
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.CommandServices.SmartBills;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SmartBills;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.DatabaseOperationProcessor.LLBLGen;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using System;
using System.Collections.Generic;

namespace VALNEVIK.ARLive.Services.CommandServices.SmartBills
{
    public class DeleteLinkedDocumentCommandService
        : ContainerService<ILinkedDocumentContainer, IContainerResult>, IDeleteLinkedDocumentCommandService
    {
        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(
            Tree<IBusinessOperation> businessOperationTree,
            ILinkedDocumentContainer container)
        {
            // The execution context supplies both the Trinity configuration and the licence used
            // below.
            var executionContext = businessOperationTree.GetExecutionContext();

            var linkedDocumentService = new LinkedDocumentService();

            var trinityConfiguration = linkedDocumentService.GetTrinityConfiguration(executionContext);
            // A licence without a data-file GUID falls back to Guid.Empty instead of throwing, and
            // that value is passed on unchanged.
            var datafileGuid = executionContext.Licence.DataFileGuid ?? Guid.Empty;

            // Only DocumentId is taken from the container; the other fields of LinkedDocument play
            // no part in building the delete.
            return linkedDocumentService.AddDeleteTrinityDocumentOperation(
                businessOperationTree,
                trinityConfiguration,
                datafileGuid,
                container.LinkedDocument.DocumentId);
        }

        /// <summary>
        /// Only the presence of LinkedDocument is checked here; DocumentId itself is not validated.
        /// </summary>
        protected override bool ValidateContainer(ILinkedDocumentContainer container)
        {
            if (container.LinkedDocument == null)
            {
                // A missing LinkedDocument throws instead of returning false, so the failure
                // reaches the caller as an exception naming the "container" parameter.
                throw new ArgumentException("You must provide a LinkedDocument to process", "container");
            }

            return true;
        }

        protected override IContainerResult ValidateBusinessOperations(IScopedDictionary context, ILinkedDocumentContainer container)
        {
            // Passing throwIfNull false makes a failed lookup come back as null instead of
            // throwing, which is what lets the code below report "not found" as a validation
            // result.
            var linkedDocument = context.GetScopedValue<ScopedValues, ILinkedDocument>(ScopedValues.LinkedDocument, throwIfNull: false, defaultsToSet: null, constructor: null);

            if (linkedDocument != null)
            {
                // The document exists, so the default result is returned with no validation
                // errors.
                return GetDefaultContainerResult();
            }
            
            // Check if there aren't any records to delete
            var result = ARLiveDynamicType<IValidationResult>.NewInstance();
            // The result is reported as an error, carrying the not-found code set below.
            result.Severity = Severity.Error;
            result.Code = ValidationCodes.LinkedDocumentNotFound_6115;
            
            var containerResult = ARLiveDynamicType<IContainerResult>.NewInstance();
            // The result holds this single validation entry and nothing else.
            containerResult.ValidationResults = new List<IValidationResult>() { result };

            return containerResult;
        }

        /// <summary>
        /// No data from the scoped entity is mapped; the caller always gets the default container
        /// result.
        /// </summary>
        protected override IContainerResult MapBusinessEntityToResult(ILinkedDocumentContainer container, IScopedDictionary entity, IExecutionContext executionContext)
        {
            return GetDefaultContainerResult();
        }

        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext, ILinkedDocumentContainer container)
        {
            var tree = base.InitializeNewBusinessOperationTree(executionContext, container);

            // The Lazy delays the repository query until the scoped value is first read. The
            // lambda captures executionContext and container, so the query uses whatever
            // DocumentId the container holds at that moment.
            tree.SetScopedValue(ScopedValues.LinkedDocument, new Lazy<ILinkedDocument>(() =>
            {
                var linkedDocumentQueryRepository = new LinkedDocumentQueryRepository();

                return linkedDocumentQueryRepository.GetLinkedDocumentByDocumentId(executionContext, container.LinkedDocument.DocumentId);
            }));

            return tree;
        }

        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            var visitors = base.BusinessOperationTreeVisitors();

            // Added after the base visitors, at the end of the list.
            visitors.Add(() => new ExternalServiceOperationMappingVisitor());

            return visitors;
        }

        public override IList<Func<IVisitor<IDatabaseCommandOperation>>> DatabaseOperationTreeVisitors(
               IExecutionContext executionContext, IScopedDictionary scope,
               Tree<IDatabaseCommandOperation> databaseOperationTree)
        {
            var visitors = base.DatabaseOperationTreeVisitors(executionContext, scope, databaseOperationTree);

            // The delete-specific database visitor is built with the same execution context passed
            // to this method.
            visitors.Add(() => new DeleteLinkedDocumentDatabaseVisitor(executionContext));

            return visitors;
        }
    }
}

/*
 * Updates a linked document by having LinkedDocumentService add an update operation that carries
 * the container's full LinkedDocument, the Trinity configuration and the licence's data-file GUID.
 * As in the delete service, tree initialisation puts a lazy lookup of the stored document by
 * DocumentId into scope under ScopedValues.LinkedDocument. Here, however,
 * ValidateBusinessOperations does not read it and always returns the default result. InTrayVisitor
 * is added to the business visitors, and the database visitors are left as the base class provides
 * them.
 */
using VALNEVIK.ARLive.API.CommandServices.SmartBills;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SmartBills;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;
using System;
using System.Collections.Generic;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;

namespace VALNEVIK.ARLive.Services.CommandServices.SmartBills
{
    public class UpdateLinkedDocumentCommandService
        : ContainerService<ILinkedDocumentContainer, IContainerResult>, IUpdateLinkedDocumentCommandService
    {
        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(
            Tree<IBusinessOperation> businessOperationTree,
            ILinkedDocumentContainer container)
        {
            var executionContext = businessOperationTree.GetExecutionContext();
            var linkedDocumentService = new LinkedDocumentService();

            var trinityConfiguration = linkedDocumentService.GetTrinityConfiguration(executionContext);
            // A missing data-file GUID falls back to Guid.Empty.
            var datafileGuid = executionContext.Licence.DataFileGuid ?? Guid.Empty;

            // The full LinkedDocument is handed over, so every field it carries reaches the update
            // operation.
            return linkedDocumentService.AddUpdateLinkedDocumentOperation(businessOperationTree,
                trinityConfiguration, datafileGuid, container.LinkedDocument);
        }

        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            var visitors = base.BusinessOperationTreeVisitors();

            // This service uses InTrayVisitor instead of the external-service mapping visitor used
            // by the delete and retrieve services.
            visitors.Add(() => new InTrayVisitor());

            return visitors;
        }

        /// <summary>
        /// Every container is accepted; the delete service's null check on LinkedDocument is not
        /// repeated here.
        /// </summary>
        protected override bool ValidateContainer(ILinkedDocumentContainer container)
        {
            return true;
        }

        /// <summary>
        /// The scoped LinkedDocument is not consulted, so no not-found error is raised for an
        /// update.
        /// </summary>
        protected override IContainerResult ValidateBusinessOperations(IScopedDictionary context, ILinkedDocumentContainer container)
        {
            return GetDefaultContainerResult();
        }

        protected override IContainerResult MapBusinessEntityToResult(ILinkedDocumentContainer container, IScopedDictionary entity,
            IExecutionContext executionContext)
        {
            return GetDefaultContainerResult();
        }

        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(
            IExecutionContext executionContext, ILinkedDocumentContainer container)
        {
            var tree = base.InitializeNewBusinessOperationTree(executionContext, container);

            // The query runs only if something later reads this scoped value, and it uses the
            // container's DocumentId at that time.
            tree.SetScopedValue(ScopedValues.LinkedDocument, new Lazy<ILinkedDocument>(() =>
            {
                var linkedDocumentQueryRepository = new LinkedDocumentQueryRepository();

                return linkedDocumentQueryRepository.GetLinkedDocumentByDocumentId(executionContext, container.LinkedDocument.DocumentId);
            }));

            return tree;
        }

        /// <summary>
        /// Builds a one-element list from the given severity and code. For example, passing
        /// Severity.Error and LinkedDocumentNotFound_6115 gives a single entry matching the delete
        /// service's not-found result.
        /// </summary>
        private static IEnumerable<IValidationResult> AssignValidationResults(Severity severity, ValidationCodes code)
        {
            var result = ARLiveDynamicType<IValidationResult>.NewInstance();
            result.Severity = severity;
            result.Code = code;

            return new List<IValidationResult>() { result };
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.DatabaseOperations.LLBLGen;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Security.Licensing;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.Services
{
    /// <summary>
    /// Service class performs operation to authorise payment for the super batch.
    /// </summary>
    public class AuthorisePaymentContainerService : ContainerService<IAuthorisePaymentContainer, IAuthorisePaymentContainerResult>, IAuthorisePaymentContainerService
    {
        /// <summary>
        /// Builds the business operation tree.
        /// </summary>
        /// <param name="businessOperationTree">The business operation tree.</param>
        /// <param name="container">The container.</param>
        /// <returns>The business operation tree.</returns>
        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, IAuthorisePaymentContainer container)
        {
            var executionContext = businessOperationTree.GetExecutionContext();

            // Gets the Super portal url.
            var superUrl = executionContext.Configuration.LiveSuperApiUrl;
            var applicationVersion = executionContext.ApplicationVersion;
            // BatchPayment and its CurrentAuthorisation must both be set. ValidateContainer does
            // not check them, so a missing one fails here with a NullReferenceException.
            var authenticationToken = container.BatchPayment.CurrentAuthorisation.AuthenticationToken;
            // Only the licence's DataFileGuid is passed on, to identify the company file.
            var companyFile = executionContext.Licence;

            // Adds the business operation for batch payment authorisation.
            businessOperationTree.AddChild(new AuthoriseSuperBatchPaymentOperation(container.BatchPayment, superUrl, applicationVersion, authenticationToken, companyFile.DataFileGuid));

            return businessOperationTree;
        }

        /// <summary>
        /// Validates the container.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <returns>Always <c>true</c>.</returns>
        protected override Boolean ValidateContainer(IAuthorisePaymentContainer container)
        {
            // No container checks are made; the preconditions on BatchPayment are only hit when
            // the tree is built.
            return true;
        }

        /// <summary>
        /// Validates the business operations.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="container">The container.</param>
        /// <returns>A new, empty result.</returns>
        protected override IAuthorisePaymentContainerResult ValidateBusinessOperations(IScopedDictionary context, IAuthorisePaymentContainer container)
        {
            // There is no business validation for this operation, so the result carries nothing.
            return ARLiveDynamicType<IAuthorisePaymentContainerResult>.NewInstance();
        }

        /// <summary>
        /// Maps the business entity to result.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="context">The database operation tree.</param>
        /// <param name="executionContext">The execution context.</param>
        /// <returns>The result holding the batch payment.</returns>
        protected override IAuthorisePaymentContainerResult MapBusinessEntityToResult(IAuthorisePaymentContainer container, IScopedDictionary context, IExecutionContext executionContext)
        {
            IAuthorisePaymentContainerResult result = ARLiveDynamicType<IAuthorisePaymentContainerResult>.NewInstance();
            // The context is cast to the database operation tree; any other IScopedDictionary
            // throws InvalidCastException here.
            var dbOps = (Tree<IDatabaseCommandOperation>)context;
            // This logic is for getting the batch payment from the database operations and setting it on the result.
            var findVisitor =
          new FindDatabaseOperationVisitor<SuperPortalEventInfoUpdateDatabaseOperation, ISuperBatchPayment>(
              o => o.BatchPayment);
            // Single() throws unless exactly one batch payment is found, so the database tree must
            // hold exactly one SuperPortalEventInfoUpdateDatabaseOperation with one result.
            ISuperBatchPayment batchPayment = dbOps.Apply(findVisitor, o => o.Results.Single());
            result.BatchPayment = batchPayment;
            return result;
        }

        /// <summary>
        /// Define new business operation visitors for a container service, you must override this and
        /// create a new list of business visitors and add them to the collection
        /// </summary>
        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            var businessVisitors = base.BusinessOperationTreeVisitors();
            // Appended to the list from the base class, so the base visitors are kept and this one
            // comes after them.
            businessVisitors.Add(() => new ExternalServiceOperationMappingVisitor());
            return businessVisitors;
        }
    }
}

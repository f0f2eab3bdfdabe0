/*
 * Lists the company's batch payments and refreshes the status of selected batches against the
 * super API. InitializeNewBusinessOperationTree places a lazily evaluated dictionary of all batch
 * payments into the tree's scope. LoadManagePayments reads that dictionary without adding any
 * operations. BuildBusinessOperationTree adds one status-refresh operation for each requested
 * batch id. MapBusinessEntityToResult queries the repository again and returns the status of every
 * batch payment, not only the refreshed ones.
 */
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Packaging;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;
using System.Collections.Generic;
using System.Linq;
using System;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.BusinessOperations.Base;

namespace VALNEVIK.ARLive.Services
{
    public class ManagePaymentsContainerService : ContainerService<IManagePaymentsContainer, IManagePaymentsContainerResult>, IManagePaymentsContainerService
    {
        public ManagePaymentsContainerResult LoadManagePayments(IExecutionContext executionContext)
        {
            // A new empty container is passed, so only the initial tree scope is set up; no
            // refresh operations are built here.
            var businessOperationTree = InitializeNewBusinessOperationTree(executionContext, ARLiveDynamicType<IManagePaymentsContainer>.NewInstance());
            // Reads the value stored by InitializeNewBusinessOperationTree. Because that value is
            // a Lazy, the GetAll query runs no earlier than this read.
            var batchPayments = businessOperationTree.GetScopedValue<ScopedValues, IDictionary<int, IBatchPaymentProjection>>(ScopedValues.BatchPayments, true, null);

            // Only the dictionary values are kept; the integer keys are dropped.
            return new ManagePaymentsContainerResult { BatchPayments = batchPayments.Values.ToListWithCheck() };
        }

        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext, IManagePaymentsContainer container)
        {
            var newTree = base.InitializeNewBusinessOperationTree(executionContext, container);
            // Wrapping the query in a Lazy defers it until first read. After that, the same
            // dictionary is reused for the life of this tree.
            newTree.SetScopedValue(ScopedValues.BatchPayments, new Lazy<IDictionary<int, IBatchPaymentProjection>>(() => new BatchPaymentQueryRepository().GetAll(executionContext)));

            return newTree;
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, IManagePaymentsContainer container)
        {
            // The API URL, application version, token and data-file GUID are read once and shared
            // by every refresh operation built in the loop.
            var context = businessOperationTree.GetExecutionContext();
            var superApiUrl = context.Configuration.LiveSuperApiUrl;
            var applicationVersion = context.ApplicationVersion;
            var cloudDataFileId = context.Licence.DataFileGuid;

            //Raise our BO's
            foreach (var batchPaymentId in container.BatchPaymentIdsToRefresh)
            {
                businessOperationTree.AddChild(new SuperBatchPaymentStatusRefreshBusinessOperation(superApiUrl,
                    applicationVersion, container.AuthenticationToken, cloudDataFileId, batchPaymentId));
            }

            return businessOperationTree;
        }

        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            var visitors = base.BusinessOperationTreeVisitors();

            visitors.Add(() => new ExternalServiceOperationMappingVisitor());

            return visitors;
        }

        protected override bool ValidateContainer(IManagePaymentsContainer container)
        {
            return true;
        }

        protected override IManagePaymentsContainerResult ValidateBusinessOperations(IScopedDictionary context, IManagePaymentsContainer container)
        {
            return ARLiveDynamicType<IManagePaymentsContainerResult>.NewInstance();
        }

        protected override IManagePaymentsContainerResult MapBusinessEntityToResult(
            IManagePaymentsContainer container,
            IScopedDictionary entity,
            IExecutionContext executionContext)
        {
            // This calls GetAll directly rather than reusing the scoped Lazy, so it fetches
            // current data. Cast throws InvalidCastException if any projection does not implement
            // IBatchPaymentStatusProjection.
            var batchPaymentList = new BatchPaymentQueryRepository().GetAll(executionContext).Values.Cast<IBatchPaymentStatusProjection>().ToList();
            var result = ARLiveDynamicType<IManagePaymentsContainerResult>.NewInstance();
            result.RefreshedBatchPaymentStatus = batchPaymentList;

            return result;
        }
    }
}

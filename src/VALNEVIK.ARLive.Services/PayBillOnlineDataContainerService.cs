/*
 * Fetches pay-bill-online data from the cloud by adding one GetPayBillOnlineDataBusinessOperation
 * under the tree root. That operation is built from the configuration, the cloud data file GUID
 * and the container. BusinessOperationTreeVisitors appends a PayBillOnlineDataOperationVisitor to
 * the base visitors. ProcessBusinessOperationTree applies the visitors, then looks for a
 * GetPayBillOnlineDataViaPopeyeResultBusinessOperation and returns its ContainerResult. The
 * validation hooks accept every container and return new empty results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.Services
{
    /// <summary>
    /// A container services to retrieve Pay Bill Online Data at the cloud.
    /// </summary>
    public class PayBillOnlineDataContainerService : ContainerService<IPayBillOnlineDataContainer, IPayBillOnlineDataContainerResult>, IPayBillOnlineDataContainerService
    {
        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            var visitors = base.BusinessOperationTreeVisitors();

            // Each call of the factory produces a new visitor instance.
            visitors.Add(() => new PayBillOnlineDataOperationVisitor());

            return visitors;
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree,
            IPayBillOnlineDataContainer container)
        {
            var executionContext = businessOperationTree.GetExecutionContext();
            // The GUID is passed in its string form, and the whole container goes to the operation
            // so it can read the request details.
            businessOperationTree.AddChild(new GetPayBillOnlineDataBusinessOperation(executionContext.Configuration,
                executionContext.CloudDataFileGuid.ToString(), container));
            return businessOperationTree;
        }

        protected override bool ValidateContainer(IPayBillOnlineDataContainer container)
        {
            return true;
        }

        protected override IPayBillOnlineDataContainerResult ValidateBusinessOperations(IScopedDictionary context, IPayBillOnlineDataContainer container)
        {
            return new PayBillOnlineDataContainerResult();
        }

        protected override IPayBillOnlineDataContainerResult MapBusinessEntityToResult(IPayBillOnlineDataContainer container, IScopedDictionary entity, IExecutionContext executionContext)
        {
            return new PayBillOnlineDataContainerResult();
        }

        public override IPayBillOnlineDataContainerResult ProcessBusinessOperationTree(IPayBillOnlineDataContainer container,
            IExecutionContext executionContext, Tree<IBusinessOperation> businessOperationTree)
        {
            // The visitors must run before the search, because the search only sees what the tree
            // holds after they have been applied.
            businessOperationTree = ApplyBusinessOperationVisitors(businessOperationTree);
            var findGetOnlineServicesOperation = new FindBusinessOperationVisitor<GetPayBillOnlineDataViaPopeyeResultBusinessOperation, GetPayBillOnlineDataViaPopeyeResultBusinessOperation>(o => o);
            businessOperationTree.Apply(findGetOnlineServicesOperation);
            // SingleOrDefault throws if more than one such operation is found.
            var onlineServicesOperation = findGetOnlineServicesOperation.Results.SingleOrDefault();
            // With no matching operation the method returns null, not an empty
            // PayBillOnlineDataContainerResult.
            return onlineServicesOperation?.ContainerResult;
        }
    }
}

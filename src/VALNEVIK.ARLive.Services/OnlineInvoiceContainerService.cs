/*
 * Fetches one online invoice through a business-operation tree. BuildBusinessOperationTree adds a
 * single GetOnlineInvoiceBusinessOperation, built from the configuration, the cloud data-file GUID
 * as text, and the container. ProcessBusinessOperationTree runs the visitors, which include
 * OnlineInvoiceOperationVisitor, and then searches for a
 * GetOnlineInvoiceViaPopeyeResultBusinessOperation. That operation's ContainerResult is returned,
 * or null if none is found. OnlineInvoiceContainerResult is the serializable result shape: a
 * PrivateUrl plus validation results that start out empty.
 */
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.API.Operations;
using System;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.ARLive.API;
using System.Linq;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;

namespace VALNEVIK.ARLive.Services
{
    public class OnlineInvoiceContainerService : ContainerService<IOnlineInvoiceContainer, IOnlineInvoiceContainerResult>, IOnlineInvoiceContainerService
    {
        #region Overrides
        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            var visitors = base.BusinessOperationTreeVisitors();

            // Appended to the base visitors; without it, the search in
            // ProcessBusinessOperationTree depends only on what the base visitors produce.
            visitors.Add(() => new OnlineInvoiceOperationVisitor());

            return visitors;
        }
        #endregion

        #region Build business operation tree
        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, IOnlineInvoiceContainer container)
        {
            var executionContext = businessOperationTree.GetExecutionContext();
            // The GUID is passed as a string produced by ToString, with no other formatting.
            businessOperationTree.AddChild(new GetOnlineInvoiceBusinessOperation(executionContext.Configuration, executionContext.CloudDataFileGuid.ToString(), container));

            return businessOperationTree;
        }
        #endregion

        #region Validations
        /// <summary>
        /// No container checks are made; every container passes.
        /// </summary>
        protected override bool ValidateContainer(IOnlineInvoiceContainer container)
        {
            return true;
        }

        protected override IOnlineInvoiceContainerResult ValidateBusinessOperations(IScopedDictionary context, IOnlineInvoiceContainer container)
        {
            // Returns an empty result whose ValidationResults is an empty sequence rather than
            // null.
            return new OnlineInvoiceContainerResult(); ;
        }
        #endregion

        #region Mapping container
        protected override IOnlineInvoiceContainerResult MapBusinessEntityToResult(
            IOnlineInvoiceContainer container,
            IScopedDictionary entity,
            IExecutionContext executionContext)
        {
            return new OnlineInvoiceContainerResult();
        }

        /// <summary>
        /// Replaces the base processing, so this search determines the returned result.
        /// </summary>
        public override IOnlineInvoiceContainerResult ProcessBusinessOperationTree(IOnlineInvoiceContainer container, IExecutionContext executionContext, Tree<IBusinessOperation> businessOperationTree)
        {
            businessOperationTree = ApplyBusinessOperationVisitors(businessOperationTree);

            var findOnlineInvoiceOperation = new FindBusinessOperationVisitor<GetOnlineInvoiceViaPopeyeResultBusinessOperation, GetOnlineInvoiceViaPopeyeResultBusinessOperation>(a => a);

            businessOperationTree.Apply(findOnlineInvoiceOperation);

            // SingleOrDefault yields null when nothing matched and throws
            // InvalidOperationException when more than one operation matched.
            var invoice = findOnlineInvoiceOperation.Results.SingleOrDefault();
            return invoice?.ContainerResult;
        }
        #endregion
    }

    [System.Serializable]
    public class OnlineInvoiceContainerResult : IOnlineInvoiceContainerResult
    {
        public OnlineInvoiceContainerResult()
        {
            // ValidationResults starts as an empty sequence so callers can enumerate it without a
            // null check.
            this.ValidationResults = Enumerable.Empty<IValidationResult>();
        }
        public string PrivateUrl { get; set; }

        public IEnumerable<IValidationResult> ValidationResults { get; set; }
    }
}

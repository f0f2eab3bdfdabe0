/*
 * Adds one operation to the given tree that reports a batch payment's reversal as completed to the
 * super service, and returns the same tree.
 */
using System;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    public class UpdateReversalCompletedWithSuperService
    {
        public Tree<IBusinessOperation> GetUpdateReversalCompletedBusinessOperation(Tree<IBusinessOperation> tree, string batchPaymentId, string superServiceUrl,
            string applicationVersion, Guid? cdfId, string authenticationToken)
        {
            // The token comes before the file id here, unlike this method's parameter order.
            tree.AddChild(new UpdateReversalCompletedBusinessOperation(superServiceUrl, applicationVersion, authenticationToken, cdfId, batchPaymentId));
            return tree;
        }
    }
}

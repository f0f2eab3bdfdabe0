/*
 * For each online-invoice request node, fetches the invoice's "link" resource from the gateway by
 * cloud data file and sale id, and adds the result under the node as a response operation.
 */
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.Services;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>Asks the "Popeye" gateway for the private online link of the invoice each GetOnlineInvoiceBusinessOperation names.</summary>
    public class OnlineInvoiceOperationVisitor : ApplyVisitor<IBusinessOperation>
    {
        public override void Visit(Tree<IBusinessOperation> node)
        {
            if (node.Item is GetOnlineInvoiceBusinessOperation operation)
            {
                // The resource name "link" becomes the last path segment after the sale id.
                node.AddChild(new GetOnlineInvoiceViaPopeyeResultBusinessOperation(PopeyeGateway.GetInvoiceResource<OnlineInvoiceContainerResult>(
                    operation.Configuration, operation.CloudDataFileGuid, operation.Container.SaleId, "link")));
            }
        }
    }
}

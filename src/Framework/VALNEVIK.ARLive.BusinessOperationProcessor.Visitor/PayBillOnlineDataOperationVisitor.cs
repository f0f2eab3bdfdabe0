/*
 * For each pay-bill-online request node, fetches the invoice's "paybillonline" resource from the
 * gateway by cloud data file and sale id, and adds the result as a child response operation.
 */
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.Services;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>Asks the "Popeye" gateway for the pay-bill-online label, URL and message of the invoice each GetPayBillOnlineDataBusinessOperation names.</summary>
    public class PayBillOnlineDataOperationVisitor : ApplyVisitor<IBusinessOperation>
    {
        public override void Visit(Tree<IBusinessOperation> node)
        {
            if (node.Item is GetPayBillOnlineDataBusinessOperation operation)
            {
                // The resource name "paybillonline" becomes the last path segment after the sale
                // id.
                node.AddChild(new GetPayBillOnlineDataViaPopeyeResultBusinessOperation(PopeyeGateway.GetInvoiceResource<PayBillOnlineDataContainerResult>(
                    operation.Configuration, operation.CloudDataFileGuid, operation.Container.SaleId, "paybillonline")));
            }
        }
    }
}

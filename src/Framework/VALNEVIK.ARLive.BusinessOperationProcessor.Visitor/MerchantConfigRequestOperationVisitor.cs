/*
 * Serves two request types with the injected merchant config service: online payment settings by
 * cloud data file and merchant id, and invoice controls by cloud data file and the two new-to
 * flags. Whichever request is met, the answer is wrapped in a single response operation under the
 * request node. Other nodes return at once.
 */
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.API.Services.OnlinePayments;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>Asks the merchant service for the settings each request operation names; an answer is added as a GetMerchantConfigBusinessOperation.</summary>
    public class MerchantConfigRequestOperationVisitor : ApplyVisitor<IBusinessOperation>
    {
        private readonly IMerchantConfigService merchantConfigService;

        public MerchantConfigRequestOperationVisitor(IMerchantConfigService merchantConfigService)
        {
            this.merchantConfigService = merchantConfigService;
        }

        public override void Visit(Tree<IBusinessOperation> node)
        {
            // Left unassigned here, because every branch that continues assigns it and the else
            // branch returns.
            IMerchantConfigContainerResult result;
            if (node.Item is OnlinePaymentSettingsRequestBusinessOperation settings)
            {
                result = this.merchantConfigService.GetOnlinePaymentSettings(settings.CloudDataFileGuid, settings.MerchantId);
            }
            else if (node.Item is InvoiceControlsRequestBusinessOperation controls)
            {
                result = this.merchantConfigService.GetInvoiceControls(controls.CloudDataFileGuid, controls.IsNewToPayment, controls.IsNewToInvoice);
            }
            else
            {
                return;
            }

            // A null answer from the service adds no child, so that request ends up with no
            // response operation.
            if (result != null)
            {
                node.AddChild(new GetMerchantConfigBusinessOperation(result));
            }
        }
    }
}

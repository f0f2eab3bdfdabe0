/*
 * Requests merchant configuration for one of two cloud services, online payment settings or
 * invoice controls, and falls back to fixed defaults when no answer is found.
 * InitializeNewBusinessOperationTree stores a merchant config service in a field, and the visitor
 * factory from BusinessOperationTreeVisitors reads that field when it runs, so initialization must
 * come first. BuildBusinessOperationTree adds at most one request operation, chosen by service
 * name, and only for cloud files in the Australian or New Zealand region.
 * ProcessBusinessOperationTree applies the visitors, then looks for a
 * GetMerchantConfigBusinessOperation and returns its result or the per-service default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.ARLive.BusinessLayer.API.Services.OnlinePayments;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.OnlinePayments;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.ApplicationServices.OnlinePayments;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Entities.MerchantConfig;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.API.Offline.Enumerations;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.Services
{
    /// <summary>
    /// Service used to handle MerchantConfig requests
    /// </summary>
    public class MerchantConfigContainerService :
        ContainerService<IMerchantConfigContainer, IMerchantConfigContainerResult>, IMerchantConfigContainerService
    {
        /// <summary>
        /// Null until InitializeNewBusinessOperationTree runs; read later by the visitor factory.
        /// </summary>
        private IMerchantConfigService _merchantConfigService;

        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext,
            IMerchantConfigContainer container)
        {
            // Replaced on every initialization, so the field holds the service built for the most
            // recently initialized context.
            _merchantConfigService = new MerchantConfigService(executionContext);

            return base.InitializeNewBusinessOperationTree(executionContext, container);
        }

        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            var visitors = base.BusinessOperationTreeVisitors();

            // The lambda reads the field when the factory is invoked, not when it is added, so the
            // visitor gets whatever service the latest initialization stored.
            visitors.Add(() => new MerchantConfigRequestOperationVisitor(_merchantConfigService));

            return visitors;
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree,
           IMerchantConfigContainer container)
        {
            var executionContext = businessOperationTree.GetExecutionContext();
            InsertBusinessOperations(executionContext, businessOperationTree, container);

            return businessOperationTree;
        }

        private void InsertBusinessOperations(IExecutionContext executionContext, Tree<IBusinessOperation> businessOperationTree,
            IMerchantConfigContainer container)
        {
            // With no licence the whole chain yields a null region, which matches neither region,
            // so the check below returns early.
            var complianceRegion = executionContext.Licence?.ProductProfile.ComplianceRegion;
            // For example, a New Zealand cloud file asking for OnlinePaymentSettings passes, but
            // the same file asking for InvoiceControls returns with no operation added. A
            // non-cloud file, or any other region, also returns early.
            if (!executionContext.IsCloudCompanyFile || (complianceRegion != ComplianceRegion.AUSTRALIA && complianceRegion != ComplianceRegion.NEW_ZEALAND) ||
                complianceRegion == ComplianceRegion.NEW_ZEALAND && container.ServiceName == MerchantConfigForService.InvoiceControls)
            {
                // Currently this online services have not been expanded outside of Australia and New Zealand
                return;
            }

            var cloudDataFileGuid = executionContext.CloudDataFileGuid;

            switch (container.ServiceName)
            {
                case MerchantConfigForService.OnlinePaymentSettings:
                    // The licence serial number is used as the merchant id. The region check above
                    // has already returned when there is no licence.
                    var merchantId = executionContext.Licence?.SerialNumber;
                    var onlinePaymentSettingsRequestBusinessOperation = new OnlinePaymentSettingsRequestBusinessOperation(cloudDataFileGuid, merchantId);
                    businessOperationTree.AddChild(onlinePaymentSettingsRequestBusinessOperation);
                    break;
                case MerchantConfigForService.InvoiceControls:
                    // Both flags are worked out by repository queries while the tree is built: one
                    // reads the form payment settings, the other checks whether any sale exists.
                    var invoiceControlsRequestBusinessOperation = new InvoiceControlsRequestBusinessOperation(cloudDataFileGuid,
                        IsNewToPayment(executionContext), IsNewToInvoice(executionContext));
                    businessOperationTree.AddChild(invoiceControlsRequestBusinessOperation);
                    break;
                // Any other service name adds no operation, so processing falls back to the
                // default for that name.
                default:
                    break;
            }
        }

        protected override bool ValidateContainer(IMerchantConfigContainer container)
        {
            return true;
        }

        protected override IMerchantConfigContainerResult ValidateBusinessOperations(IScopedDictionary context,
           IMerchantConfigContainer container)
        {
            return ARLiveDynamicType<IMerchantConfigContainerResult>.NewInstance();
        }
        /// <summary>
        /// Map back specific properties to match the container
        /// </summary>
        protected override IMerchantConfigContainerResult MapBusinessEntityToResult(IMerchantConfigContainer container, IScopedDictionary entity, IExecutionContext executionContext)
        {
            return ARLiveDynamicType<IMerchantConfigContainerResult>.NewInstance();
        }

        public override IMerchantConfigContainerResult ProcessBusinessOperationTree(
            IMerchantConfigContainer container, IExecutionContext executionContext, Tree<IBusinessOperation> businessOperationTree)
        {
            businessOperationTree = ApplyBusinessOperationVisitors(businessOperationTree);

            // The identity selector returns the found operations themselves, so their results can
            // be read afterwards.
            var findGetMerchantConfigOperation = new FindBusinessOperationVisitor<GetMerchantConfigBusinessOperation, GetMerchantConfigBusinessOperation>(o => o);
            businessOperationTree.Apply(findGetMerchantConfigOperation);
            // SingleOrDefault throws if the tree holds more than one matching operation. If none
            // is found, or the found one has a null result, the default for the requested service
            // is returned.
            return findGetMerchantConfigOperation.Results.SingleOrDefault()?.MerchantConfigContainerResult ?? GetTheDefaultOfMerchantConfigResult(container.ServiceName);
        }

        /// <summary>
        /// To create a default merchant service configurations result. It's default value will be used where services are not provided by the cloud with a valid response.
        /// </summary>
        /// <param name="serviceName">The name of Merchant Service. This will implicate which validation to be excuted 
        /// for constructing the default diagnosis result and based on this to return the default value.
        /// </param>
        /// <returns>A default merchant service online configuration result will return.</returns>
        private static IMerchantConfigContainerResult GetTheDefaultOfMerchantConfigResult(MerchantConfigForService serviceName)
        {
            var merchantConfigResult = ARLiveDynamicType<IMerchantConfigContainerResult>.NewInstance();
            // Controls is created for every service name, so the OnlinePaymentSettings default and
            // the default for unknown names also carry a non-null, unset controls object.
            merchantConfigResult.Controls = ARLiveDynamicType<IInvoiceControls>.NewInstance();

            switch (serviceName)
            {
                case MerchantConfigForService.OnlinePaymentSettings:
                    merchantConfigResult.OnlinePaymentsRegistrationStatus = OnlinePaymentsRegistrationStatus.NotStarted;
                    // Offline payments by default should be available to company file without proper compliance configurations in place.
                    merchantConfigResult.OipMerchantDefault = true;
                    merchantConfigResult.OipBpayMerchantDefault = false;
                    merchantConfigResult.SurchargeDefault = CustomerPaymentSurchargingRegistrationStatus.NotStarted;
                    merchantConfigResult.T2pApplicationStatus = T2pApplicationStatusType.NotRequested;
                    break;

                case MerchantConfigForService.InvoiceControls:
                    // The invoice controls default leaves the identity and status fields null and
                    // sets IsSuccess to false. It turns on each sharing, export and
                    // offline-payment control, and leaves the grace-period and control-flow fields
                    // null.
                    merchantConfigResult.Id = null;
                    merchantConfigResult.FsClientId = null;
                    merchantConfigResult.Status = null;
                    merchantConfigResult.StatusReason = null;
                    // Online services should be hidden by default to company file without proper compliance configurations in place.
                    merchantConfigResult.Controls.ShareLink = true;
                    merchantConfigResult.Controls.ShareEmail = true;
                    merchantConfigResult.Controls.ExportPdf = true;
                    merchantConfigResult.Controls.ExportDownload = true;
                    merchantConfigResult.Controls.OfflinePayments = true;
                    merchantConfigResult.Controls.AllowUnverifiedBankAccount = true;
                    merchantConfigResult.Controls.GracePeriodInitialDuration = null;
                    merchantConfigResult.Controls.GracePeriodSubmissionDuration = null;
                    merchantConfigResult.Controls.GracePeriodStage = null;
                    merchantConfigResult.Controls.GracePeriodEndDate = null;
                    merchantConfigResult.Controls.ControlFlow = null;
                    merchantConfigResult.IsSuccess = false;
                    break;

                default:
                    break;
            }

            return merchantConfigResult;
        }

        private bool IsNewToInvoice(IExecutionContext executionContext)
        {
            // True only when the sale repository reports no sales at all.
            return !new SaleQueryRepository().AreThereAnySales(executionContext);
        }

        private bool IsNewToPayment(IExecutionContext executionContext)
        {
            var formPaymentSettings = new FormPaymentSettingsQueryRepository().GetFormPaymentSettings(executionContext);

            if (formPaymentSettings == null)
            {
                // In Simpler there is no form payment settings unless user open the setup tab at least once. Always treat it as mail backup account when no settings available.
                return true;
            }

            // For example, EnableMail false and EnableDirectDeposit true gives false. Only when
            // both are off is the file treated as new to payment.
            return !formPaymentSettings.EnableMail && !formPaymentSettings.EnableDirectDeposit;
        }
    }
}

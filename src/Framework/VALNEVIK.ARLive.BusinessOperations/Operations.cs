using System.Collections.Generic;
using System;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.API.Processing;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.ARLive.BusinessOperations
{
    /// <summary>Stores a supplier's ABN (Australia) or NZBN (New Zealand) on its card; a number given as null is left as it is.</summary>
    public class SupplierAbnUpdateBusinessOperation : IBusinessOperation
    {
        public SupplierAbnUpdateBusinessOperation(int cardId, string abn, string nzBusinessNumber)
        {
            this.CardId = cardId;
            this.Abn = abn;
            this.NzBusinessNumber = nzBusinessNumber;
        }

        public int CardId { get; }

        public string Abn { get; }

        public string NzBusinessNumber { get; }
    }

    public class GetOnlineInvoiceBusinessOperation : IBusinessOperation
    {
        public GetOnlineInvoiceBusinessOperation(ConfigurationSettings configuration, string cloudDataFileGuid, IOnlineInvoiceContainer container)
        {
            this.Configuration = configuration;
            this.CloudDataFileGuid = cloudDataFileGuid;
            this.Container = container;
        }

        public ConfigurationSettings Configuration { get; }

        public string CloudDataFileGuid { get; }

        public IOnlineInvoiceContainer Container { get; }
    }

    public class GetOnlineInvoiceViaPopeyeResultBusinessOperation : IBusinessOperation
    {
        public GetOnlineInvoiceViaPopeyeResultBusinessOperation(IOnlineInvoiceContainerResult containerResult)
        {
            this.ContainerResult = containerResult;
        }

        public IOnlineInvoiceContainerResult ContainerResult { get; }
    }

    public class GetPayBillOnlineDataBusinessOperation : IBusinessOperation
    {
        public GetPayBillOnlineDataBusinessOperation(ConfigurationSettings configuration, string cloudDataFileGuid, IPayBillOnlineDataContainer container)
        {
            this.Configuration = configuration;
            this.CloudDataFileGuid = cloudDataFileGuid;
            this.Container = container;
        }

        public ConfigurationSettings Configuration { get; }

        public string CloudDataFileGuid { get; }

        public IPayBillOnlineDataContainer Container { get; }
    }

    public class GetPayBillOnlineDataViaPopeyeResultBusinessOperation : IBusinessOperation
    {
        public GetPayBillOnlineDataViaPopeyeResultBusinessOperation(IPayBillOnlineDataContainerResult containerResult)
        {
            this.ContainerResult = containerResult;
        }

        public IPayBillOnlineDataContainerResult ContainerResult { get; }
    }

    public class OnlinePaymentSettingsRequestBusinessOperation : IBusinessOperation
    {
        public OnlinePaymentSettingsRequestBusinessOperation(Guid? cloudDataFileGuid, string merchantId)
        {
            this.CloudDataFileGuid = cloudDataFileGuid;
            this.MerchantId = merchantId;
        }

        public Guid? CloudDataFileGuid { get; }

        public string MerchantId { get; }
    }

    public class InvoiceControlsRequestBusinessOperation : IBusinessOperation
    {
        public InvoiceControlsRequestBusinessOperation(Guid? cloudDataFileGuid, bool isNewToPayment, bool isNewToInvoice)
        {
            this.CloudDataFileGuid = cloudDataFileGuid;
            this.IsNewToPayment = isNewToPayment;
            this.IsNewToInvoice = isNewToInvoice;
        }

        public Guid? CloudDataFileGuid { get; }

        public bool IsNewToPayment { get; }

        public bool IsNewToInvoice { get; }
    }

    public class GetMerchantConfigBusinessOperation : IBusinessOperation
    {
        public GetMerchantConfigBusinessOperation(IMerchantConfigContainerResult merchantConfigContainerResult)
        {
            this.MerchantConfigContainerResult = merchantConfigContainerResult;
        }

        public IMerchantConfigContainerResult MerchantConfigContainerResult { get; }
    }

    public class PaymentValidationRequestBusinessOperation : IBusinessOperation
    {
        public PaymentValidationRequestBusinessOperation(Guid? cloudDataFileGuid, string operation, string source, List<PaymentValidationItem> items,
            ConfigurationSettings configuration)
        {
            this.CloudDataFileGuid = cloudDataFileGuid;
            this.Operation = operation;
            this.Source = source;
            this.Items = items;
            this.Configuration = configuration;
        }

        public Guid? CloudDataFileGuid { get; }

        public string Operation { get; }

        public string Source { get; }

        public List<PaymentValidationItem> Items { get; }

        public ConfigurationSettings Configuration { get; }
    }

    public class PaymentValidationResultBusinessOperation : IBusinessOperation
    {
        public PaymentValidationResultBusinessOperation(PaymentIdentificationStatus status, string errorMessage, IList<IPaymentIdentificationReason> reasons)
        {
            this.Status = status;
            this.ErrorMessage = errorMessage;
            this.Reasons = reasons;
        }

        public PaymentIdentificationStatus Status { get; }

        public string ErrorMessage { get; }

        public IList<IPaymentIdentificationReason> Reasons { get; }
    }
}

/*
 * Holds the data of business operations for a supplier's business number, online invoices, bill
 * payment, online payment settings and validation, feature settings, e-mail and notifications.
 * Most online services come as a pair: a request carries configuration, a data file Guid and a
 * container, and a matching operation carries that container's result. Every class keeps its data
 * in get-only properties set by its constructor. Only SupplierAbnUpdateBusinessOperation is
 * handled by the database tree builder, which saves the card; the others map to no database
 * operations there.
 */
using System.Collections.Generic;
using System;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.API.Processing;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.ARLive.BusinessOperations
{
    /// <summary>Stores a supplier's ABN (Australia) or NZBN (New Zealand) on its card; a number given as null is left as it is.</summary>
    public class SupplierAbnUpdateBusinessOperation : IBusinessOperation
    {
        /// <summary>
        /// The tree builder loads the card whose RecordId is cardId, and fails unless exactly one
        /// matches. A null abn or nzBusinessNumber keeps the stored value, so passing only an ABN
        /// leaves the NZBN as it is.
        /// </summary>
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

    /// <summary>
    /// Asks for a data file's online invoice data through the given container. Here the data file
    /// Guid is a string, while the payment requests below take a Guid?.
    /// </summary>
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

    /// <summary>
    /// Holds what an online invoice request returned, as the container's result.
    /// </summary>
    public class GetOnlineInvoiceViaPopeyeResultBusinessOperation : IBusinessOperation
    {
        public GetOnlineInvoiceViaPopeyeResultBusinessOperation(IOnlineInvoiceContainerResult containerResult)
        {
            this.ContainerResult = containerResult;
        }

        public IOnlineInvoiceContainerResult ContainerResult { get; }
    }

    /// <summary>
    /// Asks for bill payment data, in the same shape as the online invoice request: configuration,
    /// string data file Guid and a container.
    /// </summary>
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

    /// <summary>
    /// Holds what a bill payment data request returned.
    /// </summary>
    public class GetPayBillOnlineDataViaPopeyeResultBusinessOperation : IBusinessOperation
    {
        public GetPayBillOnlineDataViaPopeyeResultBusinessOperation(IPayBillOnlineDataContainerResult containerResult)
        {
            this.ContainerResult = containerResult;
        }

        public IPayBillOnlineDataContainerResult ContainerResult { get; }
    }

    /// <summary>
    /// Asks for online payment settings of a data file and merchant; both values may be null.
    /// </summary>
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

    /// <summary>
    /// Carries two flags with the data file Guid: whether the file is new to payment and whether it
    /// is new to invoicing.
    /// </summary>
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

    /// <summary>
    /// Holds only a merchant configuration container result, with no request data of its own.
    /// </summary>
    public class GetMerchantConfigBusinessOperation : IBusinessOperation
    {
        public GetMerchantConfigBusinessOperation(IMerchantConfigContainerResult merchantConfigContainerResult)
        {
            this.MerchantConfigContainerResult = merchantConfigContainerResult;
        }

        public IMerchantConfigContainerResult MerchantConfigContainerResult { get; }
    }

    /// <summary>
    /// Asks for payments to be validated: the operation and source names, the items to check, and
    /// the configuration. The list is kept as given, so later changes by the caller show through
    /// Items.
    /// </summary>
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

    /// <summary>
    /// Holds the outcome of a payment validation: a status, an error message, and the reasons that
    /// go with that status.
    /// </summary>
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

    /// <summary>A request to send the container's e-mail through the "Popeye" e-mail service.</summary>
    public class SendEmailRequestBusinessOperation : IBusinessOperation
    {
        /// <summary>
        /// Besides the data file Guid, it carries a product version string with the e-mail
        /// container.
        /// </summary>
        public SendEmailRequestBusinessOperation(ConfigurationSettings configuration, IEmailContainer container, Guid dataFileGuid, string productVersion)
        {
            this.Configuration = configuration;
            this.Container = container;
            this.DataFileGuid = dataFileGuid;
            this.ProductVersion = productVersion;
        }

        public ConfigurationSettings Configuration { get; }

        public IEmailContainer Container { get; }

        public Guid DataFileGuid { get; }

        public string ProductVersion { get; }
    }

    /// <summary>
    /// Holds the result of an e-mail send request.
    /// </summary>
    public class SendEmailResponseViaPopeyeBusinessOperation : IBusinessOperation
    {
        public SendEmailResponseViaPopeyeBusinessOperation(IEmailContainerResult containerResult)
        {
            this.ContainerResult = containerResult;
        }

        public IEmailContainerResult ContainerResult { get; }
    }

    /// <summary>A request for the data file's sent-e-mail log from the "Popeye" e-mail service.</summary>
    public class GetSentEmailsLogBusinessOperation : IBusinessOperation
    {
        /// <summary>
        /// Here the data file Guid is a string, as in the online invoice requests, unlike the Guid
        /// in the send request above.
        /// </summary>
        public GetSentEmailsLogBusinessOperation(ConfigurationSettings configuration, string dataFileGuid, ISentEmailLogContainer container)
        {
            this.Configuration = configuration;
            this.DataFileGuid = dataFileGuid;
            this.Container = container;
        }

        public ConfigurationSettings Configuration { get; }

        public string DataFileGuid { get; }

        public ISentEmailLogContainer Container { get; }
    }

    /// <summary>
    /// Holds the result of a sent e-mail log request.
    /// </summary>
    public class GetEmailLogViaPopeyeBusinessOperation : IBusinessOperation
    {
        public GetEmailLogViaPopeyeBusinessOperation(ISentEmailLogContainerResult containerResult)
        {
            this.ContainerResult = containerResult;
        }

        public ISentEmailLogContainerResult ContainerResult { get; }
    }

    /// <summary>
    /// Asks for feature settings; IsCloudCompanyFile travels with the request for the service to
    /// use.
    /// </summary>
    public class GetFeatureSettingsBusinessOperation : IBusinessOperation
    {
        public GetFeatureSettingsBusinessOperation(ConfigurationSettings configuration, IFeatureToggleContainer container, bool isCloudCompanyFile)
        {
            this.Configuration = configuration;
            this.Container = container;
            this.IsCloudCompanyFile = isCloudCompanyFile;
        }

        public ConfigurationSettings Configuration { get; }

        public IFeatureToggleContainer Container { get; }

        public bool IsCloudCompanyFile { get; }
    }

    /// <summary>
    /// Holds what a feature settings request returned.
    /// </summary>
    public class GetFeatureSettingsViaFeatureToggleServiceBusinessOperation : IBusinessOperation
    {
        public GetFeatureSettingsViaFeatureToggleServiceBusinessOperation(IFeatureToggleContainerResult containerResult)
        {
            this.ContainerResult = containerResult;
        }

        public IFeatureToggleContainerResult ContainerResult { get; }
    }

    /// <summary>Invoice e-mails to put on the online e-mail queue.</summary>
    public class EmailRequestBusinessOperation : IBusinessOperation
    {
        /// <summary>
        /// EmailDetails is an IEnumerable kept as given, so a lazy sequence is enumerated anew each
        /// time it is read.
        /// </summary>
        public EmailRequestBusinessOperation(Guid dataFileGuid, string companyName, IEnumerable<IEmailDetails> emailDetails, IEmailProperties emailProperties)
        {
            this.DataFileGuid = dataFileGuid;
            this.CompanyName = companyName;
            this.EmailDetails = emailDetails;
            this.EmailProperties = emailProperties;
        }

        public Guid DataFileGuid { get; }

        public string CompanyName { get; }

        public IEnumerable<IEmailDetails> EmailDetails { get; }

        public IEmailProperties EmailProperties { get; }
    }

    /// <summary>E-mail and SMS notifications to put on the online e-mail queue.</summary>
    public class NotificationRequestBusinessOperation : IBusinessOperation
    {
        /// <summary>
        /// NotificationDetails is kept as given and is not copied, like EmailDetails above.
        /// </summary>
        public NotificationRequestBusinessOperation(Guid dataFileGuid, IEnumerable<INotificationDetails> notificationDetails)
        {
            this.DataFileGuid = dataFileGuid;
            this.NotificationDetails = notificationDetails;
        }

        public Guid DataFileGuid { get; }

        public IEnumerable<INotificationDetails> NotificationDetails { get; }
    }
}

/*
 * Declares the request containers, result types and service contracts that callers use to run
 * operations such as recording money, sending e-mail, running pay runs and paying super. Most
 * services derive from IContainerService<TContainer, TResult>. A caller fills a container, passes
 * it to the matching service, and reads fields off the typed result. Some services add methods
 * beyond that generic contract, and a few stand alone with their own methods. The two response
 * classes create their document lists at construction, so callers can add documents without
 * checking for null.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.ARLive.API.Container.Services
{
    /// <summary>
    /// Journal result. UpdatedRecordJournalId is a non-nullable int, so it reads 0 when an
    /// implementation never sets it. Only RecordJournalIds can carry more than one id.
    /// </summary>
    public interface IRecordJournalContainerResult : IContainerResult
    {
        IEnumerable<int> RecordJournalIds { get; set; }

        int UpdatedRecordJournalId { get; set; }
    }

    /// <summary>
    /// Binds the journal container to its result type. It adds no members, so callers get only what
    /// the generic container-service contract offers.
    /// </summary>
    public interface IRecordJournalContainerService : IContainerService<IRecordJournalContainer, IRecordJournalContainerResult>
    {
    }

    public interface IReceiveMoneyContainerResult : IContainerResult
    {
        /// <summary>
        /// The id is nullable, so a result can carry no cash receipt id. Callers must check
        /// HasValue before they use it.
        /// </summary>
        int? UpdatedCashReceiptId { get; set; }

        string LastCreatedEventId { get; set; }
    }

    public interface IReceiveMoneyContainerService : IContainerService<IReceiveMoneyContainer, IReceiveMoneyContainerResult>
    {
    }

    public interface ISpendMoneyContainerResult : IContainerResult
    {
        /// <summary>
        /// The payment can be identified by uid, by int id, or by both. Each is nullable and set
        /// separately, so a caller cannot assume that one implies the other.
        /// </summary>
        System.Guid? UpdatedCashPaymentUid { get; set; }

        int? UpdatedCashPaymentId { get; set; }

        string LastCreatedEventId { get; set; }

        System.Guid? LifecycleUID { get; set; }
    }

    public interface ISpendMoneyContainerService : IContainerService<ISpendMoneyContainer, ISpendMoneyContainerResult>
    {
    }

    public interface ISaleEventContainerResult : IContainerResult
    {
        /// <summary>
        /// SavedSaleId is non-nullable and reads 0 when unset, while SavedCardId and SavedUid are
        /// nullable. A missing card or uid can therefore be told apart from a zero value, but a
        /// missing sale id cannot.
        /// </summary>
        int SavedSaleId { get; set; }

        int? SavedCardId { get; set; }

        string SavedEventId { get; set; }

        System.Guid? SavedUid { get; set; }
    }

    public interface ISaleEventContainerService : IContainerService<ISaleEventContainer, ISaleEventContainerResult>
    {
    }

    public interface IPurchaseBillEventContainerResult : IContainerResult
    {
        int SavedPurchaseId { get; set; }

        int? SavedCardId { get; set; }

        string SavedEventId { get; set; }

        /// <summary>
        /// Unlike the sale result, both Guids here are non-nullable, so an unset value reads
        /// Guid.Empty rather than null.
        /// </summary>
        System.Guid SavedLifecycleUid { get; set; }

        System.Guid SavedUid { get; set; }
    }

    /// <summary>
    /// The input is IPurchaseBillContainer while the result and service names carry
    /// "EventContainer". The service type ties these two together.
    /// </summary>
    public interface IPurchaseBillEventContainerService : IContainerService<IPurchaseBillContainer, IPurchaseBillEventContainerResult>
    {
    }

    /// <summary>
    /// This holds only a sale id, the same shape as IPayBillOnlineDataContainer. Because they are
    /// separate types, a service typed on one will not accept the other.
    /// </summary>
    public interface IOnlineInvoiceContainer : IObjectContainer
    {
        int SaleId { get; set; }
    }

    public interface IOnlineInvoiceContainerResult : IContainerResult
    {
        string PrivateUrl { get; set; }
    }

    public interface IOnlineInvoiceContainerService : IContainerService<IOnlineInvoiceContainer, IOnlineInvoiceContainerResult>
    {
    }

    public interface IPayBillOnlineDataContainer : IObjectContainer
    {
        int SaleId { get; set; }
    }

    /// <summary>
    /// Four independent strings, one link with its label and one message with its title. None of
    /// them is required by the type.
    /// </summary>
    public interface IPayBillOnlineDataContainerResult : IContainerResult
    {
        string Label { get; set; }

        string Url { get; set; }

        string MessageContent { get; set; }

        string MessageTitle { get; set; }
    }

    public interface IPayBillOnlineDataContainerService : IContainerService<IPayBillOnlineDataContainer, IPayBillOnlineDataContainerResult>
    {
    }

    public interface IMerchantConfigContainer : IObjectContainer
    {
        /// <summary>
        /// The enum value names which merchant service the configuration is asked for.
        /// </summary>
        Huxley.API.Enums.OnlinePayments.MerchantConfigForService ServiceName { get; set; }
    }

    /// <summary>
    /// Carries both the configuration (controls, registration statuses, defaults) and the call
    /// outcome (Id, Status, StatusReason, IsSuccess). IMerchantConfigService returns this same type
    /// from both of its methods, so one result shape serves settings and invoice-control lookups.
    /// </summary>
    public interface IMerchantConfigContainerResult : IContainerResult
    {
        Huxley.API.Entities.MerchantConfig.IInvoiceControls Controls { get; set; }

        Huxley.API.Enums.OnlinePayments.OnlinePaymentsRegistrationStatus OnlinePaymentsRegistrationStatus { get; set; }

        bool OipMerchantDefault { get; set; }

        bool OipBpayMerchantDefault { get; set; }

        Huxley.API.Enums.OnlinePayments.CustomerPaymentSurchargingRegistrationStatus SurchargeDefault { get; set; }

        Huxley.API.Enums.OnlinePayments.T2pApplicationStatusType T2pApplicationStatus { get; set; }

        string Id { get; set; }

        string FsClientId { get; set; }

        string Status { get; set; }

        string StatusReason { get; set; }

        /// <summary>
        /// The call outcome, separate from Status, which is a free string. A caller testing success
        /// reads this flag rather than parsing Status.
        /// </summary>
        bool IsSuccess { get; set; }
    }

    public interface IMerchantConfigContainerService : IContainerService<IMerchantConfigContainer, IMerchantConfigContainerResult>
    {
    }

    /// <summary>
    /// Pairs an enum status with a list of reasons and a text message. The service takes
    /// IPaymentIdentificationContainer as input, not a container named after validation.
    /// </summary>
    public interface IPaymentValidationContainerResult : IContainerResult
    {
        Huxley.API.Enums.OnlinePayments.PaymentIdentificationStatus Status { get; set; }

        IList<IPaymentIdentificationReason> Reasons { get; set; }

        string ErrorMessage { get; set; }
    }

    public interface IPaymentValidationContainerService : IContainerService<IPaymentIdentificationContainer, IPaymentValidationContainerResult>
    {
    }

    /// <summary>
    /// Does not derive from the generic container service. Both methods take only the execution
    /// context, so what they count and list comes from that context alone.
    /// </summary>
    public interface IInTrayContainerService
    {
        int GetInTrayDocumentsCount(IExecutionContext context);

        IGetInTrayDocumentsResponse GetInTrayDocuments(IExecutionContext context);
    }

    /// <summary>
    /// Exposes only getters. The concrete class adds a setter for the error flag, so only code
    /// holding GetInTrayDocumentsResponse can change it.
    /// </summary>
    public interface IGetInTrayDocumentsResponse
    {
        List<Huxley.API.Entities.IDocument> Documents { get; }

        bool ErrorGettingDocumentMetadata { get; }
    }

    public class GetInTrayDocumentsResponse : IGetInTrayDocumentsResponse
    {
        /// <summary>
        /// Created with the object and getter-only, so it is never null and cannot be replaced.
        /// Callers fill it by adding to the existing list.
        /// </summary>
        public List<Huxley.API.Entities.IDocument> Documents { get; } = new List<Huxley.API.Entities.IDocument>();

        public bool ErrorGettingDocumentMetadata { get; set; }
    }

    /// <summary>
    /// Same two members as GetInTrayDocumentsResponse, but it does not implement
    /// IGetInTrayDocumentsResponse. It is the return type of
    /// IMetadataQueryService.GetDocumentMetadata and ITrinityMetadataService.GetInTrayDocuments, so
    /// it cannot be returned where the in-tray interface is expected without building that type.
    /// </summary>
    public class GetDocumentMetadataResponse
    {
        /// <summary>
        /// Initialised at construction, like the in-tray list. A response with no documents holds
        /// an empty list, not null.
        /// </summary>
        public List<Huxley.API.Entities.IDocument> Documents { get; } = new List<Huxley.API.Entities.IDocument>();

        /// <summary>Set when Trinity could not answer; Documents then holds what was read before.</summary>
        public bool ErrorGettingDocumentMetadata { get; set; }
    }

    /// <summary>
    /// Two methods return lists: unlinked documents, and linked documents from a date. Two return a
    /// single document, looked up by document id or by event lifecycle uid.
    /// </summary>
    public interface ILinkedDocumentQueryService
    {
        IList<Huxley.API.Entities.ILinkedDocument> GetUnlinkedDocuments(IExecutionContext executionContext);

        IList<Huxley.API.Entities.ILinkedDocument> GetLinkedDocumentsFromDate(IExecutionContext executionContext, System.DateTime fromDate);

        Huxley.API.Entities.ILinkedDocument GetLinkedDocumentByDocumentId(IExecutionContext executionContext, System.Guid documentId);

        Huxley.API.Entities.ILinkedDocument GetLinkedDocumentByEventLifecycleUid(IExecutionContext executionContext, System.Guid eventLifecycleUid);
    }

    public interface IMetadataQueryService
    {
        /// <summary>
        /// Takes many document ids at once and returns one response, so the error flag covers the
        /// whole batch rather than each id.
        /// </summary>
        GetDocumentMetadataResponse GetDocumentMetadata(IExecutionContext executionContext, IEnumerable<string> documentIds);

        /// <summary>
        /// Takes a single document id and returns the download address as a plain string.
        /// </summary>
        string GetDownloadUrl(IExecutionContext executionContext, string documentId);
    }

    public interface ITrinityMetadataService
    {
        /// <summary>
        /// Although named like the in-tray method, this returns GetDocumentMetadataResponse rather
        /// than IGetInTrayDocumentsResponse, and it needs the document ids passed in.
        /// </summary>
        GetDocumentMetadataResponse GetInTrayDocuments(IExecutionContext executionContext, IEnumerable<string> documentIds);
    }

    /// <summary>
    /// One message per container. For batches of invoice mail, IEmailInvoiceContainer is the shape
    /// that holds many.
    /// </summary>
    public interface IEmailContainer : IObjectContainer
    {
        IEmailMessage EmailMessage { get; set; }
    }

    public interface IEmailContainerResult : IContainerResult
    {
        /// <summary>
        /// IsAccepted and MessageUid are set separately, so a caller can see a uid and the accepted
        /// flag independently.
        /// </summary>
        bool IsAccepted { get; set; }

        string MessageUid { get; set; }
    }

    public interface IEmailContainerService : IContainerService<IEmailContainer, IEmailContainerResult>
    {
    }

    /// <summary>The e-mail of one invoice (sale event).</summary>
    public interface IEmailDetails
    {
        int SaleEventId { get; set; }

        IEmailMessage EmailMessage { get; set; }
    }

    public interface IEmailProperties
    {
        string SenderName { get; set; }

        string ReplyToEmailAddress { get; set; }
    }

    /// <summary>
    /// One container holds many IEmailDetails, each pairing a sale event id with its message. A
    /// single IEmailProperties goes with the whole container, so the same sender name and reply-to
    /// address apply to every message in the batch.
    /// </summary>
    public interface IEmailInvoiceContainer : IObjectContainer
    {
        string CompanyName { get; set; }

        IEnumerable<IEmailDetails> EmailInvoiceDetails { get; set; }

        IEmailProperties EmailProperties { get; set; }
    }

    public interface IEmailInvoiceContainerResult : IContainerResult
    {
        /// <summary>
        /// Getter-only on the interface, so callers read it and only the implementing result type
        /// sets it. One flag covers the whole batch.
        /// </summary>
        bool WasSent { get; }
    }

    public interface IEmailInvoiceContainerService : IContainerService<IEmailInvoiceContainer, IEmailInvoiceContainerResult>
    {
    }

    public interface INotificationContainer : IObjectContainer
    {
        /// <summary>
        /// Like the invoice container, this takes a sequence of details, and the result gives a
        /// single WasSent flag for all of them.
        /// </summary>
        IEnumerable<INotificationDetails> NotificationDetails { get; set; }
    }

    public interface INotificationContainerResult : IContainerResult
    {
        bool WasSent { get; }
    }

    public interface INotificationContainerService : IContainerService<INotificationContainer, INotificationContainerResult>
    {
    }

    /// <summary>
    /// Adds no inputs beyond IObjectContainer. The sent-e-mail log is chosen by whatever the base
    /// container and context carry.
    /// </summary>
    public interface ISentEmailLogContainer : IObjectContainer
    {
    }

    public interface ISentEmailLogContainerResult : IContainerResult
    {
        IList<ISentEmailLogProjection> SentEmailLogProjections { get; set; }
    }

    public interface ISentEmailLogContainerService : IContainerService<ISentEmailLogContainer, ISentEmailLogContainerResult>
    {
    }

    public interface IFeatureToggleContainer : IObjectContainer
    {
        /// <summary>
        /// The container names a feature and an identifier. The result echoes the feature name next
        /// to its settings, so a caller can match a result to its request.
        /// </summary>
        string Feature { get; set; }

        string Identifier { get; set; }
    }

    public interface IFeatureToggleContainerResult : IContainerResult
    {
        string Feature { get; set; }

        /// <summary>
        /// Settings map string keys to string values.
        /// </summary>
        IDictionary<string, string> Settings { get; set; }
    }

    public interface IFeatureToggleContainerService : IContainerService<IFeatureToggleContainer, IFeatureToggleContainerResult>
    {
    }

    public interface ICompanySendEmailProfileContainer : IObjectContainer
    {
        IIntCompanyPreferences CompanyPreferences { get; set; }
    }

    public interface ICompanySendEmailProfileContainerResult : IContainerResult
    {
        /// <summary>
        /// Carries both a single profile and a sequence of profiles, filled independently.
        /// </summary>
        ICompanySendEmailProfile CompanySendEmailProfile { get; set; }

        IEnumerable<ICompanySendEmailProfile> CompanySendEmailProfiles { get; set; }
    }

    public interface ICompanySendEmailProfileContainerService : IContainerService<ICompanySendEmailProfileContainer, ICompanySendEmailProfileContainerResult>
    {
    }

    public interface IPreferencesContainer : IObjectContainer
    {
        /// <summary>
        /// The container and its result both carry IIntCompanyPreferences, so preferences go in and
        /// come back in the same shape.
        /// </summary>
        IIntCompanyPreferences CompanyPreferences { get; set; }
    }

    public interface IPreferencesContainerResult : IContainerResult
    {
        IIntCompanyPreferences CompanyPreferences { get; set; }
    }

    public interface IPreferencesContainerService : IContainerService<IPreferencesContainer, IPreferencesContainerResult>
    {
    }

    /// <summary>
    /// This result and the other empty ones below add nothing to IContainerResult. Callers read
    /// only the base members from them.
    /// </summary>
    public interface IAccountContainerResult : IContainerResult
    {
    }

    public interface ICategoryDetailContainerResult : IContainerResult
    {
    }

    public interface ICategoryDetailContainerService : IContainerService<ICategoryContainer, ICategoryDetailContainerResult>
    {
    }

    public interface ICompanyDefaultFormContainerResult : IContainerResult
    {
    }

    public interface ICompanyDefaultFormContainerService : IContainerService<ICompanyDefaultFormContainer, ICompanyDefaultFormContainerResult>
    {
        /// <summary>
        /// Besides the generic contract, the form name can be read or set per form type directly.
        /// The getter returns the bare form name and the setter returns the usual result.
        /// </summary>
        string GetCompanyDefaultFormByFormType(IExecutionContext executionContext, VALNEVIK.Huxley.API.Enums.CompanyDefaultFormType formType);

        ICompanyDefaultFormContainerResult SetCompanyDefaultFormByFormType(IExecutionContext executionContext, VALNEVIK.Huxley.API.Enums.CompanyDefaultFormType formType, string formName);
    }

    public interface IIdentifierSequenceContainerResult : IContainerResult
    {
        IEnumerable<VALNEVIK.Huxley.API.Projections.IIdentifierSequenceProjection> IdentifierSequences { get; set; }
    }

    public interface IIdentifierSequenceContainerService : IContainerService<IIdentifierSequenceContainer, IIdentifierSequenceContainerResult>
    {
        /// <summary>
        /// Returns the same projection type as IdentifierSequences on the result, but needs only
        /// the context, no container.
        /// </summary>
        IEnumerable<VALNEVIK.Huxley.API.Projections.IIdentifierSequenceProjection> GetAllSequences(IExecutionContext executionContext);
    }

    public interface IStartNewFinancialYearContainer : IObjectContainer
    {
        /// <summary>The last month (1-12) of the financial year that is closed, and of the years after it.</summary>
        int LastMonth { get; set; }
    }

    public interface IStartNewFinancialYearContainerResult : IContainerResult
    {
    }

    public interface IStartNewFinancialYearContainerService : IContainerService<IStartNewFinancialYearContainer, IStartNewFinancialYearContainerResult>
    {
    }

    /// <summary>
    /// A plain pair of dates. Nothing here checks that Start is not after End.
    /// </summary>
    public class FinancialYearInfo
    {
        public System.DateTime Start { get; set; }

        public System.DateTime End { get; set; }
    }

    public interface IRollbackFinancialYearContainerResult : IContainerResult
    {
        /// <summary>
        /// The current and previous financial years are returned side by side, each as its own
        /// start/end pair.
        /// </summary>
        FinancialYearInfo CurrentYear { get; set; }

        FinancialYearInfo PreviousYear { get; set; }
    }

    public interface IRollbackFinancialYearContainerService : IContainerService<IRollbackFinancialYearContainer, IRollbackFinancialYearContainerResult>
    {
        /// <summary>
        /// Reads the current state with only the context, returning the same result type the
        /// generic run produces. This lets a caller see both years before rolling back.
        /// </summary>
        IRollbackFinancialYearContainerResult LoadContainer(IExecutionContext executionContext);
    }

    public interface IProfitSplitContainerResult : IContainerResult
    {
    }

    public interface IProfitSplitContainerService : IContainerService<IProfitSplitContainer, IProfitSplitContainerResult>
    {
    }

    public interface IValidationContainerResult : IContainerResult
    {
    }

    /// <summary>
    /// Pay run parameters go in. The result returns them together with the pay run, its reference
    /// data and an active-run flag.
    /// </summary>
    public interface IStartPayRunContainer : IObjectContainer
    {
        IPayRunParameters PayRunParameters { get; set; }
    }

    public interface IStartPayRunContainerResult : IContainerResult
    {
        bool HasActivePayRun { get; set; }

        IPayRun PayRun { get; set; }

        IPayRunParameters PayRunParameters { get; set; }

        IPayRunReferenceDataContainer ReferenceDataContainer { get; set; }

        bool MigratingSuperannuationGuaranteeInPayrun { get; set; }
    }

    public interface IInitiatePayRunContainerResult : IContainerResult
    {
        PayrollSetupStatus PayrollSetupStatus { get; set; }

        List<IPayrollTimesheetSummaryProjection> PayrollTimesheetSummaries { get; set; }

        IPayrollSettingsProjection PayrollSettings { get; set; }

        /// <summary>
        /// Two parameter sets come back: the current PayRunParameters and those of a saved pay run
        /// document. Either may be set without the other.
        /// </summary>
        IPayRunParameters PayRunParameters { get; set; }

        IPayRunParameters SavedPayRunDocumentParameters { get; set; }

        /// <summary>
        /// Nullable, so an absent value reads null rather than 0.
        /// </summary>
        int? PayRunActiveInOldStack { get; set; }
    }

    /// <summary>
    /// The input of IPayRunTemplateContainerService. It carries the pay run, its reference data and
    /// the unprocessed timesheets from which the templates are built.
    /// </summary>
    public interface IPayRunTemplateReferenceDataContainer : IObjectContainer
    {
        IPayRunReferenceDataContainer ReferenceDataContainer { get; set; }

        IPayRun PayRun { get; set; }

        List<IPayrollTimesheetSummaryProjection> UnprocessedTimesheets { get; set; }
    }

    public interface IPayRunTemplateContainerResult : IContainerResult
    {
        /// <summary>
        /// The templates produced for the pay run, and a flag telling the caller that the
        /// superannuation guarantee amount of an employee under eighteen needs checking.
        /// </summary>
        IList<IEmployeePaymentTemplate> EmployeePaymentTemplates { get; set; }

        bool NeedCheckSGAmountForUnderEighteenEmployee { get; set; }
    }

    public interface IPayRunTemplateContainerService : IContainerService<IPayRunTemplateReferenceDataContainer, IPayRunTemplateContainerResult>
    {
    }

    /// <summary>
    /// The input of IPayRunDocumentContainerService. It carries the templates as a List, unlike the
    /// IList on the template result, and keeps UI-only data as an opaque string.
    /// </summary>
    public interface IPayRunContainer : IObjectContainer
    {
        IPayRunParameters PayRunParameters { get; set; }

        IPayRun PayRun { get; set; }

        List<IEmployeePaymentTemplate> EmployeePaymentTemplates { get; set; }

        List<IPayrollTimesheetSummaryProjection> UnprocessedTimesheetSelections { get; set; }

        IPayRunReferenceDataContainer ReferenceDataContainer { get; set; }

        string PayRunUIOnlyData { get; set; }
    }

    public interface IPayRunDocumentContainerResult : IContainerResult
    {
    }

    public interface IPayRunDocumentContainerService : IContainerService<IPayRunContainer, IPayRunDocumentContainerResult>
    {
    }

    /// <summary>
    /// Both IExecutePayRunContainerService and ISingleTouchPayrollValidationContainerService take
    /// this container, so the same filled container can be validated and then executed.
    /// </summary>
    public interface IExecutePayRunContainer : IObjectContainer
    {
        IPayRun PayRun { get; set; }

        List<IEmployeePaymentTemplate> EmployeePaymentTemplates { get; set; }

        Guid PayrunId { get; set; }

        bool IsAdjustment { get; set; }

        bool IsStpRegistered { get; set; }

        bool IsAutoSendingZeroPayRun { get; set; }

        PayFrequency PaymentFrequency { get; set; }

        bool MultipleEmployees { get; set; }

        /// <summary>
        /// UserId is nullable, while Username and AuthToken are plain strings. Each may be supplied
        /// without the others.
        /// </summary>
        int? UserId { get; set; }

        string Username { get; set; }

        string AuthToken { get; set; }
    }

    public interface IExecutePayRunContainerResult : IContainerResult
    {
        IEnumerable<IPayRunSummaryProjection> PayRunSummary { get; set; }
    }

    public interface IExecutePayRunContainerService : IContainerService<IExecutePayRunContainer, IExecutePayRunContainerResult>
    {
    }

    /// <summary>
    /// Pairs one pay run with a single employee's template, unlike the execute container's list. It
    /// does not derive from IObjectContainer.
    /// </summary>
    public interface IPayEmployeeTemplateContainer
    {
        IPayRun PayRun { get; set; }

        IEmployeePaymentTemplate EmployeePaymentTemplate { get; set; }
    }

    public interface ISendPayEventContainer : IObjectContainer
    {
        DateTime PaymentDate { get; set; }

        /// <summary>
        /// Identifies the pay run by the same Guid type as IExecutePayRunContainer.PayrunId, with
        /// the date of payment kept separately.
        /// </summary>
        Guid PayrunId { get; set; }

        int? UserId { get; set; }

        string Username { get; set; }

        string AuthToken { get; set; }
    }

    public interface ISendPayEventContainerResult : IContainerResult
    {
        IEnumerable<IPayRunSummaryProjection> PayRunSummary { get; set; }
    }

    public interface ISendPayEventContainerService : IContainerService<ISendPayEventContainer, ISendPayEventContainerResult>
    {
        /// <summary>
        /// Extra lookups outside the generic contract. Both take the auth token directly, and the
        /// status lookup names the payment event by an int id.
        /// </summary>
        IEmployeePaymentStatus GetStpPayRunStatus(ARLive.API.IExecutionContext executionContext, string authToken, int paymentEventId);

        IStpBusinessDetails GetStpBusinessDetails(ARLive.API.IExecutionContext executionContext, string authToken);
    }

    public interface ISingleTouchPayrollContainer : IObjectContainer
    {
        string AuthToken { get; set; }

        /// <summary>
        /// Nullable, so it can mean yes, no or not stated.
        /// </summary>
        bool? IsTransitioningToPhase2 { get; set; }

        ISingleTouchPayrollReadinessCheckFilter SingleTouchPayrollReadinessCheckFilter { get; set; }
    }

    /// <summary>The payroll categories and employees that a readiness check looks at besides those in use; none: all employees.</summary>
    public interface ISingleTouchPayrollReadinessCheckFilter
    {
        /// <summary>
        /// Two independent id lists: payroll categories and employees.
        /// </summary>
        IEnumerable<int> PayrollCategoryIds { get; set; }

        IEnumerable<int> EmployeeIds { get; set; }
    }

    public interface ISingleTouchPayrollContainerResult : IContainerResult
    {
    }

    public interface ISingleTouchPayrollReadinessCheckContainerResult : IContainerResult
    {
    }

    /// <summary>Single Touch Payroll services; the upload and the readiness check have different results.</summary>
    public interface ISingleTouchPayrollContainerService
    {
    }

    /// <summary>
    /// One error group each for the business and the pay run, plus a sequence of groups for
    /// employees. This mirrors the business, pay run and employee error parts of
    /// StpPayrunDataValidationResponse.ResponseAttributes.
    /// </summary>
    public interface ISingleTouchPayrollDataValidationResponse : IContainerResult
    {
        IPayrunValidationErrorGroup BusinessErrors { get; set; }

        IPayrunValidationErrorGroup PayrunErrors { get; set; }

        IEnumerable<IPayrunValidationErrorGroup> EmployeeErrors { get; set; }
    }

    public interface ISingleTouchPayrollValidationContainerService : IContainerService<IExecutePayRunContainer, ISingleTouchPayrollDataValidationResponse>
    {
    }

    public interface IPayRunValidationContainer : IObjectContainer
    {
        /// <summary>
        /// Entity is typed object, so any value can be passed. ValidateAggregate and PropertyNames
        /// are separate inputs beside it.
        /// </summary>
        object Entity { get; set; }

        bool ValidateAggregate { get; set; }

        IEnumerable<string> PropertyNames { get; set; }

        /// <summary>The data the validators read; when it is given, nothing is read from the company file.</summary>
        IPayRunValidationReferenceData ReferenceData { get; set; }
    }

    public interface IPayRunValidationReferenceData
    {
        /// <summary>
        /// Reference data lookups keyed by int id, so a validator fetches one projection per id
        /// without scanning.
        /// </summary>
        IDictionary<int, ICategoryProjection> Categories { get; set; }

        IDictionary<int, ICardProjection> Cards { get; set; }

        IDictionary<int, IAccountProjection> Accounts { get; set; }

        ICompanyPreferencesProjection CompanyPreferences { get; set; }

        IPayrollSettingsProjection PayrollSettings { get; set; }

        IDictionary<int, IPayrollCategoryProjection> PayrollCategories { get; set; }

        IDictionary<int, IEmployeePayrollDetailProjection> EmployeePayrollDetails { get; set; }

        /// <summary>
        /// The only collection here kept as a list rather than keyed by id.
        /// </summary>
        IList<IEmployeePayrollCategoryRegistersProjection> EmployeePayrollCategoryRegisters { get; set; }

        IDictionary<int, IJobProjection> Jobs { get; set; }

        IPayRun PayRun { get; set; }

        IDictionary<int, ICustomListValueProjection> CustomListValues { get; set; }

        IDictionary<int, IEmploymentClassificationProjection> EmploymentClassifications { get; set; }

        /// <summary>
        /// Nullable, so the STP phase can be left unknown.
        /// </summary>
        StpPhaseStatus? StpPhaseStatus { get; set; }

        ILicenceProjection Licence { get; set; }
    }

    public interface IPayRunValidationRulesContainer
    {
        /// <summary>
        /// The type whose rules are asked for. IValidationRulesContainer has the same single member
        /// but is a separate type for the other validation service.
        /// </summary>
        Type ValidationRulesForType { get; set; }
    }

    public interface IPayRunValidationContainerResult : IContainerResult
    {
    }

    public interface IPayRunValidationContainerService : IContainerService<IPayRunValidationContainer, IPayRunValidationContainerResult>
    {
        /// <summary>
        /// Returns rule descriptors for a type without validating anything, using
        /// IPayRunValidationRulesContainer rather than the pay run validation container.
        /// </summary>
        IEnumerable<BusinessLayer.Validation.Core.Validators.IBusinessRuleDescriptor> GetValidationRules(ARLive.API.IExecutionContext executionContext,
            IPayRunValidationRulesContainer container);
    }

    /// <summary>A pay super event to record, with the signed-in user's super portal token and, for a reversal, the batch it reverses.</summary>
    public interface IPaySuperannuationContainer : IObjectContainer
    {
        IPaySuperannuationEvent PaySuperannuationEvent { get; set; }

        /// <summary>
        /// A plain string token carried beside the event.
        /// </summary>
        string AuthenticationToken { get; set; }

        /// <summary>
        /// The batch is typed as the concrete SuperBatchPayment, and the result returns the same
        /// type.
        /// </summary>
        Huxley.API.MSuper.SuperBatchPayment BatchPayment { get; set; }
    }

    public interface IPaySuperannuationContainerResult : IContainerResult
    {
        Huxley.API.MSuper.SuperBatchPayment BatchPayment { get; set; }
    }

    public interface IPaySuperannuationContainerService : IContainerService<IPaySuperannuationContainer, IPaySuperannuationContainerResult>
    {
    }

    /// <summary>
    /// Names one batch by string id with its token. It does not derive from IObjectContainer.
    /// </summary>
    public interface IGetBatchValidationContainer
    {
        string AuthenticationToken { get; set; }

        string BatchPaymentId { get; set; }
    }

    public interface IRegisterEmployeesWithLiveSuperContainer : IObjectContainer
    {
        IPaySuperannuationEvent PaySuperannuationEvent { get; set; }

        string AuthenticationToken { get; set; }
    }

    public interface IRegisterEmployeesWithLiveSuperContainerResult : IContainerResult
    {
    }

    public interface IRegisterEmployeesWithLiveSuperService : IContainerService<IRegisterEmployeesWithLiveSuperContainer, IRegisterEmployeesWithLiveSuperContainerResult>
    {
    }

    public interface ISyncEmployeeRegistrationContainer : IObjectContainer
    {
        /// <summary>
        /// Registration sync for one card id, with the employees to register and the token.
        /// </summary>
        int CardId { get; set; }

        string AuthenticationToken { get; set; }

        IEnumerable<IPaySuperEmployeeRegistrationProjection> EmployeesToRegister { get; set; }
    }

    public interface ISyncEmployeeRegistrationResult : IContainerResult
    {
    }

    public interface ILiveServicesRegistrationContainer : IObjectContainer
    {
        /// <summary>The super portal's service whose status is asked for.</summary>
        string ServiceName { get; set; }
    }

    public interface ILiveServicesRegistrationContainerResult : IContainerResult
    {
        /// <summary>
        /// Returns a registration status and a service availability status side by side.
        /// </summary>
        Huxley.API.MSuper.ILiveServiceRegisterStatus LiveServiceRegisterStatus { get; set; }

        Huxley.API.MSuper.ISuperServiceAvailabilityStatus SuperServiceAvailabilityStatus { get; set; }
    }

    public interface ILiveServicesRegistrationContainerService : IContainerService<ILiveServicesRegistrationContainer, ILiveServicesRegistrationContainerResult>
    {
    }

    /// <summary>
    /// Carries one fund with the token for the call.
    /// </summary>
    public interface ISuperannuationFundContainer : IObjectContainer
    {
        Huxley.Services.API.PayrollAU.Entities.ISAPISuperannuationFund SuperannuationFund { get; set; }

        string AuthenticationToken { get; set; }
    }

    public interface ISuperannuationFundContainerResult : IContainerResult
    {
    }

    public interface ISuperannuationFundContainerService : IContainerService<ISuperannuationFundContainer, ISuperannuationFundContainerResult>
    {
    }

    /// <summary>A super portal batch to authorise for payment, with the authorising user's token.</summary>
    public interface IAuthorisePaymentContainer : IObjectContainer
    {
        /// <summary>
        /// Uses the ISuperBatchPayment interface, where the pay super container uses the concrete
        /// SuperBatchPayment type.
        /// </summary>
        Huxley.API.MSuper.ISuperBatchPayment BatchPayment { get; set; }
    }

    public interface IAuthorisePaymentContainerResult : IContainerResult
    {
        Huxley.API.MSuper.ISuperBatchPayment BatchPayment { get; set; }
    }

    public interface IAuthorisePaymentContainerService : IContainerService<IAuthorisePaymentContainer, IAuthorisePaymentContainerResult>
    {
    }

    public interface IManagePaymentsContainer : IObjectContainer
    {
        /// <summary>
        /// Batch ids are strings. The result returns a list of refreshed status projections.
        /// </summary>
        List<string> BatchPaymentIdsToRefresh { get; set; }

        string AuthenticationToken { get; set; }
    }

    public interface IManagePaymentsContainerResult : IContainerResult
    {
        IList<IBatchPaymentStatusProjection> RefreshedBatchPaymentStatus { get; set; }
    }

    public interface IManagePaymentsContainerService : IContainerService<IManagePaymentsContainer, IManagePaymentsContainerResult>
    {
    }

    public interface IValidationContainer : IObjectContainer
    {
        /// <summary>
        /// Unlike the pay run validation container, Entity is typed IDomainObject, and
        /// ReferenceData is an untyped object.
        /// </summary>
        Huxley.API.Core.IDomainObject Entity { get; set; }

        /// <summary>The data the validators read; when it is pay super data, nothing is read from the company file.</summary>
        object ReferenceData { get; set; }

        bool ValidateAggregate { get; set; }

        IEnumerable<string> PropertyNames { get; set; }
    }

    /// <summary>
    /// Lookups keyed by int id, plus single projections for preferences and properties.
    /// </summary>
    public interface IPaySuperValidationReferenceData
    {
        IDictionary<int, ICardProjection> Cards { get; set; }

        IDictionary<int, IAccountProjection> Accounts { get; set; }

        ICompanyPreferencesProjection CompanyPreferences { get; set; }

        IAccountingPropertiesProjection AccountingProperties { get; set; }

        IUserPreferencesProjection UserPreferences { get; set; }

        IDictionary<int, IPayrollCategoryProjection> PayrollCategories { get; set; }

        IDictionary<int, IEmployeePayrollDetailProjection> EmployeePayrollDetails { get; set; }

        IDictionary<int, IPaySuperSummaryProjection> PaySuperSummaries { get; set; }

        IDictionary<int, Huxley.Services.API.PayrollAU.Entities.ISAPISuperannuationFund> SuperFunds { get; set; }

        IDictionary<int, IPaySuperEmployeeProjection> PaySuperEmployees { get; set; }
    }

    public interface IValidationRulesContainer
    {
        Type ValidationRulesForType { get; set; }
    }

    public interface IValidationContainerService : IContainerService<IValidationContainer, IValidationContainerResult>
    {
        /// <summary>
        /// Same shape as the pay run GetValidationRules, but it takes IValidationRulesContainer, so
        /// the two services' rule queries use different container types.
        /// </summary>
        IEnumerable<BusinessLayer.Validation.Core.Validators.IBusinessRuleDescriptor> GetValidationRules(ARLive.API.IExecutionContext executionContext,
            IValidationRulesContainer container);
    }
}

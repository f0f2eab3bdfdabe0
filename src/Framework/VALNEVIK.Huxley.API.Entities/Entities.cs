/*
 * Declares the shared accounting shapes: card and default-account enums, business events built
 * from debit or credit lines, cash receipts and payments, sales and purchase bills, in-tray
 * documents with the data read from them, company e-mail and form preferences, and accounts. Every
 * event kind here uses the same IBusinessEventLine for its lines. Each event exposes Lines as a
 * get-only list, so callers fill the list they are given rather than replace it.
 */
using System;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Entities
{
    public enum CardType
    {
        Customer = 1,
        Supplier = 2,
        Employee = 3,
        Personal = 4,
        /// <summary>
        /// An alias with the same value, 3, as Employee, so the two compare equal, and ToString on
        /// that value may give either name.
        /// </summary>
        EmployeeCard = Employee,
    }

    public enum DefaultAccountSettingType
    {
        RetainedEarnings = 1,
        CurrentYearEarnings = 2,
        HistoricalBalancing = 3,
        /// <summary>
        /// An alias with the same value, 2, as CurrentYearEarnings.
        /// </summary>
        CurrentEarningsAccountId = CurrentYearEarnings,
    }

    /// <summary>
    /// Amount is paired with IsCredit, so the amount carries no sign of its own. The nullable job,
    /// tax code, payroll category and hours are null when the line has none.
    /// </summary>
    public interface IBusinessEventLine
    {
        int Id { get; set; }

        int AccountId { get; set; }

        decimal Amount { get; set; }

        bool IsCredit { get; set; }

        int? JobId { get; set; }

        int? TaxCodeId { get; set; }

        string Memo { get; set; }

        int? PayrollCategoryId { get; set; }

        decimal? Hours { get; set; }
    }

    public interface IGeneralAccountingEvent
    {
        int Id { get; set; }

        bool IsNew { get; set; }

        DateTime DateOccurred { get; set; }

        string Description { get; set; }

        string Memo { get; set; }

        int? ForeignCurrencyId { get; set; }

        int? SourceTemplateId { get; set; }

        int? ReversalBusinessEventId { get; set; }

        /// <summary>
        /// Get-only: lines are added to or removed from the list the event already holds;
        /// BusinessEvent, for one, creates that list with the object.
        /// </summary>
        IList<IBusinessEventLine> Lines { get; }
    }

    /// <summary>Money received into or paid from a bank account (AccountId), allocated to the accounts of its lines.</summary>
    public interface ICashEvent
    {
        int Id { get; set; }

        bool IsNew { get; set; }

        int? CardId { get; set; }

        int? AccountId { get; set; }

        DateTime DateOccurred { get; set; }

        string Description { get; set; }

        string Memo { get; set; }

        int? ForeignCurrencyId { get; set; }

        int? ReversalBusinessEventId { get; set; }

        IList<IBusinessEventLine> Lines { get; }
    }

    public interface ICashReceiptEvent : ICashEvent
    {
        int? ReversedCashReceiptEventId { get; set; }

        /// <summary>
        /// A class rather than an interface, so it can be set as a plain value holding only the
        /// payment method id.
        /// </summary>
        PaymentBankingDetails PaymentBankingDetails { get; set; }
    }

    public interface ICashPaymentEvent : ICashEvent
    {
        int? ReversedCashPaymentEventId { get; set; }
    }

    public class PaymentBankingDetails
    {
        public int PaymentMethodId { get; set; }
    }

    /// <summary>A sale or a purchase bill: an event with a card whose lines may sell or buy items.</summary>
    public interface IInvoiceEvent
    {
        int Id { get; set; }

        bool IsNew { get; set; }

        int? CardId { get; set; }

        DateTime DateOccurred { get; set; }

        IList<IBusinessEventLine> Lines { get; }
    }

    public interface ISaleEvent : IInvoiceEvent
    {
    }

    public interface IPurchaseEvent : IInvoiceEvent
    {
    }

    /// <summary>A Trinity document known to the company file; BusinessEventLifecycleUid is empty while it waits in the in-tray.</summary>
    public interface ILinkedDocument
    {
        int Id { get; set; }

        Guid DocumentId { get; set; }

        Guid BusinessEventLifecycleUid { get; set; }

        DateTime LastModified { get; set; }
    }

    public interface IDocument
    {
        string DocumentId { get; set; }

        string Name { get; set; }

        string ThumbnailUri { get; set; }

        DateTime? ReceivedOn { get; set; }

        string SourceIp { get; set; }

        string Status { get; set; }

        string BusinessSerialNumber { get; set; }

        string Channel { get; set; }

        string AttachmentId { get; set; }

        bool IsLandscape { get; set; }

        bool IsMultipage { get; set; }

        /// <summary>
        /// Null when no data has been read from the document.
        /// </summary>
        IInTrayDocumentData InTrayData { get; set; }

        IEnumerable<AttachmentRelationship> Relationships { get; set; }
    }

    /// <summary>
    /// Every amount, date and IsTaxInclusive is nullable, so a value that was not read stays null
    /// instead of becoming zero or false.
    /// </summary>
    public interface IInTrayDocumentData
    {
        string Abn { get; set; }

        decimal? GstAmount { get; set; }

        decimal? InvoiceAmount { get; set; }

        DateTime? InvoiceDate { get; set; }

        DateTime? InvoiceDueDate { get; set; }

        string InvoiceNumber { get; set; }

        decimal? TotalExcludingGst { get; set; }

        string SupplierBusinessNumber { get; set; }

        string Comment { get; set; }

        string PaymentUrl { get; set; }

        string BillNumber { get; set; }

        DateTime? DateIssued { get; set; }

        decimal? TotalAmount { get; set; }

        decimal? TaxAmount { get; set; }

        decimal? TotalAmountExcludingTax { get; set; }

        bool? IsTaxInclusive { get; set; }

        bool IsFromAPI { get; set; }

        IList<IInTrayDocumentLineItem> LineItems { get; set; }
    }

    public interface IInTrayDocumentLineItem
    {
        string Description { get; set; }

        decimal Amount { get; set; }

        string ItemNumber { get; set; }

        decimal Quantity { get; set; }

        decimal UnitPrice { get; set; }

        string TaxType { get; set; }

        string AccountCode { get; set; }

        string Job { get; set; }
    }

    /// <summary>
    /// Details for posting a file to S3 as a form. The form parameters go along with the file, the
    /// file goes in the field named by FileFormFieldName, and Key names the stored object.
    /// </summary>
    public interface IInTrayDocumentUploadToS3Info
    {
        string UploadUrl { get; set; }

        string Key { get; set; }

        /// <summary>
        /// StringDictionary lowercases its keys, so parameter names come back in lower case when
        /// they are enumerated.
        /// </summary>
        System.Collections.Specialized.StringDictionary FormParameters { get; set; }

        string FileFormFieldName { get; set; }
    }

    /// <summary>
    /// A plain key and value pair; a document can carry any number of them, including repeated
    /// keys.
    /// </summary>
    public class AttachmentRelationship
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }

    /// <summary>A sender that the company's e-mails go out as; its id is the default e-mail sender's id.</summary>
    public interface ICompanySendEmailProfile
    {
        int Id { get; set; }

        bool IsNew { get; set; }

        string SenderName { get; set; }

        string SenderEmailAddress { get; set; }

        bool IsDefault { get; set; }
    }

    public interface IIntCompanyPreferences
    {
        int Id { get; set; }

        bool IsNew { get; set; }

        bool UseTimesheets { get; set; }

        /// <summary>
        /// Nullable, so null means no week start day is set.
        /// </summary>
        DayOfWeek? UseTimesheetsWeekStarts { get; set; }

        ICompanySendEmailProfile DefaultSendEmailProfile { get; set; }
    }

    public interface IAccount
    {
        int Id { get; set; }

        string AccountNumber { get; set; }

        string Name { get; set; }

        bool IsHeader { get; set; }
    }

    /// <summary>The form that the company prints or e-mails by default for a kind of document.</summary>
    public interface ICompanyDefaultForm
    {
        /// <summary>
        /// Id and IsNew are read-only here; only the form type and name can be changed through this
        /// interface.
        /// </summary>
        int Id { get; }

        bool IsNew { get; }

        Enums.CompanyDefaultFormType FormType { get; set; }

        string FormName { get; set; }
    }

    public enum InventoryPoolType
    {
        FinishedGoods = 1,
        Assembly = 2,
    }

    public enum ChangeType
    {
        Added,
        Modified,
        /// <summary>
        /// Has no explicit values, so Added is 0, Modified is 1 and Deleted is 2; a default
        /// ChangeType reads as Added.
        /// </summary>
        Deleted
    }
}

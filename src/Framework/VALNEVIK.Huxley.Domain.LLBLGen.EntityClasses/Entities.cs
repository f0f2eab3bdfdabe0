/*
 * Maps rows of the company file to LLBLGen entity classes derived from EntityBase2, one property
 * per stored column, so a loaded row can be handed out directly through the projection, service
 * and API interfaces each class implements. Every class keys on RecordId, and most add an Id that
 * only reads it and is left out of System.Text.Json output, so serialized rows carry the key once.
 * Where an interface needs what the stored column cannot give as is, such as a settable Id or a
 * non-nullable day, an explicit interface member translates it. Collections start empty rather
 * than null.
 */
using System;
using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;
using VALNEVIK.Huxley.API.ARLive.Projections;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.ProfitSplit;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Services.API.Entities;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    /// <summary>
    /// A ledger account row; its Id has no setter, so the key can only be changed through RecordId.
    /// </summary>
    public class AccountEntity : EntityBase2, IAccountProjection
    {
        public int RecordId { get; set; }

        /// <summary>
        /// Expression-bodied alias of RecordId: it always reads the current key and stores nothing
        /// of its own, and JsonIgnore keeps it from being written beside RecordId. The same pattern
        /// recurs in most entities below.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public string AccountNumber { get; set; }

        public string Name { get; set; }

        public int AccountClassification { get; set; }

        /// <summary>
        /// IsHeader and IsActive are separate flags, so a header account can be inactive and an
        /// active account need not be a header; a new entity starts with both false.
        /// </summary>
        public bool IsHeader { get; set; }

        public bool IsActive { get; set; }
    }

    public class TaxCodeEntity : EntityBase2, ITaxCodeProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public string Code { get; set; }

        public decimal Rate { get; set; }
    }

    public class CardEntity : EntityBase2, ICardProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        /// <summary>
        /// CardType is an enum column, so one entity type holds cards of every kind, told apart by
        /// this value.
        /// </summary>
        public CardType CardType { get; set; }

        public string Name { get; set; }

        public bool IsActive { get; set; }

        public string Abn { get; set; }

        public string NzBusinessNumber { get; set; }
    }

    public class JobEntity : EntityBase2, IJobProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public string Number { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Nullable, so a top-level job stores null here instead of a zero id; IsHeader is kept
        /// apart and is not derived from whether other jobs point at this one.
        /// </summary>
        public int? ParentJobId { get; set; }

        public bool IsHeader { get; set; }

        public bool IsActive { get; set; }
    }

    /// <summary>
    /// One row serves both ISequenceNumberProjection and IIdentifierSequenceProjection, so both
    /// views read the same Prefix and NextNumber.
    /// </summary>
    public class IdentifierSequenceEntity : EntityBase2, ISequenceNumberProjection, IIdentifierSequenceProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public int BusinessEventType { get; set; }

        /// <summary>
        /// Nullable: a sequence tied to no account stores null, while one kept per account stores
        /// that account's id.
        /// </summary>
        public int? AccountId { get; set; }

        public string Prefix { get; set; }

        /// <summary>
        /// The entity only stores the counter; nothing here advances it, so code that issues a
        /// number must raise NextNumber and save the row itself, or the same number is handed out
        /// again.
        /// </summary>
        public int NextNumber { get; set; }
    }

    public class CurrencyEntity : EntityBase2, ICurrencyProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public string Code { get; set; }

        /// <summary>
        /// Stored as decimal, so a rate keeps its exact digits instead of the rounding a double
        /// would add.
        /// </summary>
        public decimal ExchangeRate { get; set; }
    }

    public class AccountingPropertiesEntity : EntityBase2, IAccountingPropertiesProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public string BaseCurrencyCode { get; set; }

        public DateTime StartOfFinancialYear { get; set; }
    }

    public class CompanyPreferencesEntity : EntityBase2, ICompanyPreferencesProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public bool UseTimesheets { get; set; }

        /// <summary>
        /// Nullable on the class, so an unset week start stays null when read or saved.
        /// </summary>
        public DayOfWeek? UseTimesheetsWeekStarts { get; set; }

        /// <summary>
        /// The projection wants a plain DayOfWeek, so null is read through GetValueOrDefault as
        /// DayOfWeek.Sunday, the enum's zero value; e.g. a file with no week start set reports
        /// Sunday. This view has no setter.
        /// </summary>
        DayOfWeek ICompanyPreferencesProjection.UseTimesheetsWeekStarts
        {
            get { return this.UseTimesheetsWeekStarts.GetValueOrDefault(); }
        }
    }

    public class UserPreferencesEntity : EntityBase2, IUserPreferencesProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;
    }

    /// <summary>
    /// Unlike most entities here it has no Id alias; a row names a setting by its SettingType enum,
    /// and AccountId is null when that setting points at no account.
    /// </summary>
    public class DefaultAccountSettingEntity : EntityBase2, IDefaultAccountSettingProjection
    {
        public int RecordId { get; set; }

        public DefaultAccountSettingType SettingType { get; set; }

        public int? AccountId { get; set; }
    }

    /// <summary>
    /// One row answers both as a category projection and as the service API's ISAPICategory.
    /// </summary>
    public class CategoryEntity : EntityBase2, ICategoryProjection, ISAPICategory
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public string Name { get; set; }
    }

    public class ShippingMethodEntity : EntityBase2, IShippingMethodProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public string Name { get; set; }
    }

    public class ReferralSourceEntity : EntityBase2, IReferralSourceProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public string Name { get; set; }
    }

    public class RoleEntitlementEntity : EntityBase2, IRoleEntitlementProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        /// <summary>
        /// Entitlement is stored as plain text; no enum or check here limits which values a row can
        /// hold.
        /// </summary>
        public string Entitlement { get; set; }
    }

    public class CompanySettingsEntity : EntityBase2, ICompanySettingsProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public string CompanyName { get; set; }

        public int CurrentFinancialYear { get; set; }

        public int LastMonthInFinancialYear { get; set; }

        /// <summary>
        /// Nullable, so a file with no lock date stores null rather than a sentinel date.
        /// </summary>
        public DateTime? LockPeriodDate { get; set; }

        public Huxley.API.Core.ComplianceRegion ComplianceRegion { get; set; }

        public DateTime? SmartBillsLastRequest { get; set; }

        /// <summary>The file's registration with the super portal, as a LiveSuperServiceRegisterStatus.</summary>
        public int SuperStatus { get; set; }

        /// <summary>Whether the super portal's service is available, as a LiveSuperServiceAvailabilityStatus.</summary>
        public int SuperServiceStatus { get; set; }
    }

    public class ProfitSplitEntity : EntityBase2, IProfitSplit
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public string Name { get; set; }

        public int FinancialYear { get; set; }

        /// <summary>
        /// Starts as an empty list and is left out of JSON; nothing in this class fills it from the
        /// ProfitSplitAllocationEntity rows that point back by ProfitSplitId, so it holds only what
        /// code adds to it.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public ICollection<IProfitSplitAllocation> ProfitSplitAllocations { get; set; } = new List<IProfitSplitAllocation>();

        /// <summary>
        /// IProfitSplit needs a settable Id, so this explicit member reads and writes RecordId;
        /// setting it through the interface changes the entity's key, while the public Id stays
        /// read-only.
        /// </summary>
        int IProfitSplit.Id
        {
            get { return this.RecordId; }
            set { this.RecordId = value; }
        }
    }

    public class ScheduleEntity : EntityBase2, IScheduleProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public int TemplateId { get; set; }

        /// <summary>
        /// ActionType and ScheduleType are enum columns, so a new entity starts at each enum's zero
        /// value until they are set.
        /// </summary>
        public ActionType ActionType { get; set; }

        public ScheduleType ScheduleType { get; set; }
    }

    public class BankFeedTransactionEntity : EntityBase2, IBankFeedTransactionProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        /// <summary>
        /// A plain int, not nullable, so a new transaction row holds 0 here until it is set.
        /// </summary>
        public int BusinessEventId { get; set; }

        public DateTime DateOccurred { get; set; }
    }

    public class BankFeedJournalLineEntity : EntityBase2, ISAPIBankFeedJournalLine
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public int BusinessEventId { get; set; }

        public int AccountId { get; set; }

        /// <summary>
        /// Only the amount is stored; unlike BusinessEventLine there is no IsCredit column beside
        /// it.
        /// </summary>
        public decimal Amount { get; set; }
    }

    /// <summary>
    /// Implements no projection interface and has no Id alias; a row pairs a business event with a
    /// rule by their ids.
    /// </summary>
    public class BFCreationRuleEntity : EntityBase2
    {
        public int RecordId { get; set; }

        public int BusinessEventId { get; set; }

        public int RuleId { get; set; }
    }

    public class PaymentMethodEntity : EntityBase2, IPaymentMethodProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public string Name { get; set; }
    }

    public class PayrollSettingsEntity : EntityBase2, IPayrollSettingsProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public int DefaultFederalWagesPayrollCategoryId { get; set; }

        public int DefaultFederalHoursPayrollCategoryId { get; set; }

        public int CurrentYear { get; set; }

        public int DefaultGrossWagesPayrollCategoryId { get; set; }

        public int? PayRunActiveOldStack { get; set; }

        public int DefaultPayFromAccountId { get; set; }
    }

    public class TaxTableEntity : EntityBase2, ITaxTableProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public string Name { get; set; }

        /// <summary>
        /// Starts empty, so a table with no coefficients gives an empty list, not null; unlike
        /// ProfitSplitAllocations it is not JsonIgnore'd, so the coefficients are serialized with
        /// the table.
        /// </summary>
        public List<TaxTableCoefficient> Coefficients { get; set; } = new List<TaxTableCoefficient>();
    }

    public class PayrollCategoryEntity : EntityBase2, IPayrollCategoryProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public string Name { get; set; }

        public PayrollCategoryType Type { get; set; }

        public PayBasis PayBasis { get; set; }

        public decimal Rate { get; set; }

        public bool IsOrdinaryTimeEarnings { get; set; }

        /// <summary>
        /// Nullable, so a category with no calculation basis stores null instead of zero;
        /// ExpenseAccountId and PayableAccountId below work the same way for unlinked accounts.
        /// </summary>
        public decimal? CalculationBasis { get; set; }

        public int? ExpenseAccountId { get; set; }

        public int? PayableAccountId { get; set; }

        public string AtoReportingCategory { get; set; }

        /// <summary>
        /// Another read of Name, kept out of JSON, so the projection's Description always equals
        /// Name and cannot be set on its own.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public string Description => this.Name;
    }

    /// <summary>
    /// One register row answers both as a register projection and as historical qualifying
    /// earnings.
    /// </summary>
    public class EmployeePayrollCategoryRegisterEntity : EntityBase2, IEmployeePayrollCategoryRegistersProjection, IHistoricalQualifyingEarningsProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public int EmployeeId { get; set; }

        public int PayrollCategoryId { get; set; }

        public DateTime DateOccurred { get; set; }

        public decimal Amount { get; set; }

        /// <summary>
        /// Nullable, so a register entry can be stored with no business event behind it.
        /// </summary>
        public int? BusinessEventId { get; set; }

        public decimal Hours { get; set; }

        /// <summary>
        /// Kept apart from DateOccurred; nothing here derives the payroll year from the date, so
        /// both must be set to agree.
        /// </summary>
        public int PayrollYear { get; set; }
    }

    public class CustomListValueEntity : EntityBase2, ICustomListValueProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;
    }

    public class EmployeeTagMappingEntity : EntityBase2, IEmployeeTagMappingProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;
    }

    public class EmploymentClassificationEntity : EntityBase2, IEmploymentClassificationProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;
    }

    public class PayRunDocumentEntity : EntityBase2, IPayRunDocumentProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        /// <summary>
        /// Content is kept as one string; this class does not fix its format.
        /// </summary>
        public string Content { get; set; }
    }

    public class EmployeePayrollDetailsEntitlementAccrualEntity : EntityBase2, IEmployeePayrollDetailsEntitlementAccrualProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public int EmployeeId { get; set; }
    }

    public class LinkedPayrollCategoryMapEntity : EntityBase2, ILinkedPayrollCategoryMapProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;
    }

    /// <summary>
    /// One item row serves both the item projection and the inventory item projection.
    /// </summary>
    public class ItemEntity : EntityBase2, IItemProjection, IInventoryItemProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public string Number { get; set; }

        public string Name { get; set; }

        public bool IsInventoried { get; set; }
    }

    /// <summary>The stock of an item: the quantity on hand that sales take out and purchases put in.</summary>
    public class InventoryPoolEntity : EntityBase2, IInventoryPoolProjection, ISAPIInventoryPool
    {
        /// <summary>
        /// One row serves both the inventory pool projection and the service API's
        /// ISAPIInventoryPool.
        /// </summary>
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public int ItemId { get; set; }

        /// <summary>
        /// Decimal, so fractional quantities are held exactly.
        /// </summary>
        public decimal QuantityOnHand { get; set; }

        public InventoryPoolType PoolType { get; set; }
    }

    public class LocationEntity : EntityBase2, ILocationProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public string Name { get; set; }

        public bool IsDefault { get; set; }
    }

    /// <summary>A payment applied to a sale or a purchase (the business event it settles).</summary>
    public class PaymentSettlementEntity : EntityBase2
    {
        public int RecordId { get; set; }

        /// <summary>
        /// BusinessEventId and DateOccurred are plain, non-nullable columns, so a new row holds 0
        /// and DateTime.MinValue until both are set.
        /// </summary>
        public int BusinessEventId { get; set; }

        public DateTime DateOccurred { get; set; }
    }

    /// <summary>The payment methods that the company's forms offer; no row until the set-up is first opened.</summary>
    public class FormPaymentSettingsEntity : EntityBase2, IFormPaymentSettingsProjection
    {
        public int RecordId { get; set; }

        /// <summary>
        /// Both flags start false on a new entity, so an entity built before the row exists offers
        /// neither mail nor direct deposit.
        /// </summary>
        public bool EnableMail { get; set; }

        public bool EnableDirectDeposit { get; set; }
    }

    /// <summary>A custom invoice form and its template.</summary>
    public class CustomFormEntity : EntityBase2
    {
        public int RecordId { get; set; }

        /// <summary>
        /// The template is stored whole as text in this one column.
        /// </summary>
        public string TemplateContent { get; set; }
    }

    public class LinkedDocumentEntity : EntityBase2, ILinkedDocument
    {
        public int RecordId { get; set; }

        /// <summary>
        /// Unlike the read-only aliases, this Id also has a setter that writes RecordId, so
        /// assigning Id re-keys the entity; it is still left out of JSON.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public int Id
        {
            get { return this.RecordId; }
            set { this.RecordId = value; }
        }

        public Guid DocumentId { get; set; }

        /// <summary>
        /// Links by Guid, to the business event's LifecycleUid rather than its int Id.
        /// </summary>
        public Guid BusinessEventLifecycleUid { get; set; }

        /// <summary>
        /// Set from DateTime.Now, local time, when the object is constructed, so an entity never
        /// given a time records when it was built, not when it was saved.
        /// </summary>
        public DateTime LastModified { get; set; } = DateTime.Now;
    }

    public class DefaultEmailSenderEntity : EntityBase2, ICompanySendEmailProfile
    {
        public int RecordId { get; set; }

        /// <summary>
        /// Settable like LinkedDocumentEntity.Id, so the key can be read and assigned through Id as
        /// well as RecordId.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public int Id
        {
            get { return this.RecordId; }
            set { this.RecordId = value; }
        }

        public string SenderName { get; set; }

        public string SenderEmailAddress { get; set; }

        /// <summary>
        /// IsDefault is a per-row flag; this class does not make other senders non-default when one
        /// is set.
        /// </summary>
        public bool IsDefault { get; set; }
    }

    public class ProfitSplitAllocationEntity : EntityBase2, IProfitSplitAllocation
    {
        public int RecordId { get; set; }

        public int ProfitSplitId { get; set; }

        public int AccountId { get; set; }

        public decimal Percentage { get; set; }

        /// <summary>
        /// Explicit only, so Id exists for IProfitSplitAllocation callers and writes through to
        /// RecordId; code holding the class type sees RecordId alone.
        /// </summary>
        int IProfitSplitAllocation.Id
        {
            get { return this.RecordId; }
            set { this.RecordId = value; }
        }
    }

    /// <summary>
    /// One row answers both ICompanyDefaultForm and its projection; FormType says which kind of
    /// form FormName is the default for.
    /// </summary>
    public class CompanyDefaultFormEntity : EntityBase2, ICompanyDefaultForm, ICompanyDefaultFormProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public CompanyDefaultFormType FormType { get; set; }

        public string FormName { get; set; }
    }

    public class EmployeePayrollDetailEntity : EntityBase2, IEmployeePayrollDetailProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public int EmployeeId { get; set; }

        /// <summary>
        /// AnnualSalary and HourlyRate are both stored; the class does not derive one from the
        /// other, so changing one leaves the other as it was.
        /// </summary>
        public decimal AnnualSalary { get; set; }

        public decimal HourlyRate { get; set; }

        public PayFrequency PayFrequency { get; set; }

        public decimal HoursInPayPeriod { get; set; }

        public int TaxTableId { get; set; }

        public PaymentMethodEmployee PaymentMethod { get; set; }

        /// <summary>
        /// DateOfBirth and TerminationDate are nullable and stay null when unset, while StartDate
        /// is required and starts at DateTime.MinValue on a new entity.
        /// </summary>
        public DateTime? DateOfBirth { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? TerminationDate { get; set; }

        /// <summary>Filled from the EmployeePayrollDetailLine rows when the details are read.</summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public IList<int> PayrollCategoryIds { get; set; } = new List<int>();

        public string TaxFileNumber { get; set; }

        /// <summary>Filled from the employee's card when the details are read.</summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public string EmployeeName { get; set; }
    }

    /// <summary>
    /// Holds one payroll category for one payroll detail, both by id; it has no Id alias and
    /// implements no projection.
    /// </summary>
    public class EmployeePayrollDetailLineEntity : EntityBase2
    {
        public int RecordId { get; set; }

        public int EmployeePayrollDetailId { get; set; }

        public int PayrollCategoryId { get; set; }
    }

    public class CompanyPropertyEntity : EntityBase2, ICompanyPropertyProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public string Name { get; set; }

        /// <summary>
        /// Value is kept as text whatever the property holds, so a typed setting is stored as its
        /// string form.
        /// </summary>
        public string Value { get; set; }
    }

    /// <summary>
    /// Same columns as ActivitySlipEntity but its own row type and projection, so timesheet entries
    /// and activity slips are stored apart.
    /// </summary>
    public class TimesheetEntryEntity : EntityBase2, ITimesheetEntryProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public int EmployeeId { get; set; }

        public int PayrollCategoryId { get; set; }

        public DateTime Date { get; set; }

        public decimal Hours { get; set; }
    }

    public class ActivitySlipEntity : EntityBase2, IActivitySlipProjection
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public int EmployeeId { get; set; }

        public int PayrollCategoryId { get; set; }

        public DateTime Date { get; set; }

        public decimal Hours { get; set; }
    }

    public class EmployeePayEventEntity : EntityBase2
    {
        public int RecordId { get; set; }

        public int BusinessEventId { get; set; }

        /// <summary>
        /// PayrunId is a Guid rather than an int, and EventType is free text; ProcessDate is
        /// nullable, so an event can be stored before it has a processing date.
        /// </summary>
        public Guid PayrunId { get; set; }

        public string EventType { get; set; }

        public DateTime CreationDate { get; set; }

        public bool IsAdjustment { get; set; }

        public DateTime? ProcessDate { get; set; }

        public string ProcessUser { get; set; }
    }

    /// <summary>The payer and contact details that payment summaries and Single Touch Payroll report.</summary>
    public class PaymentSummaryCompanyDetailsEntity : EntityBase2, IPaymentSummaryCompanyDetailsProjection, IPaymentSummaryCompanyContactDetailsProjection
    {
        /// <summary>
        /// One row answers both the payer details and the contact details projections, so both read
        /// the same fields.
        /// </summary>
        public int RecordId { get; set; }

        public string Abn { get; set; }

        public string CompanyName { get; set; }

        public string Address { get; set; }

        public string Suburb { get; set; }

        public string State { get; set; }

        public string Postcode { get; set; }

        public string ContactName { get; set; }

        public string ContactPhone { get; set; }

        public string ContactEmail { get; set; }
    }

    /// <summary>The super portal's batch of a pay super event, with the batch's last known status.</summary>
    public class SuperPortalEventInfoEntity : EntityBase2
    {
        public int RecordId { get; set; }

        public int BusinessEventId { get; set; }

        public string SuperBatchId { get; set; }

        /// <summary>
        /// The coded status and the text status are separate columns; this class does not keep them
        /// in step.
        /// </summary>
        public Huxley.API.MSuper.BatchPaymentStatusCode StatusCode { get; set; }

        public string Status { get; set; }
    }

    /// <summary>
    /// ISAPISuperannuationFund also asks for IsNew, which this class does not declare and so takes
    /// from EntityBase2.
    /// </summary>
    public class SuperannuationFundEntity : EntityBase2, Huxley.Services.API.PayrollAU.Entities.ISAPISuperannuationFund
    {
        public int RecordId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public int Id => this.RecordId;

        public string Name { get; set; }

        public string Abn { get; set; }

        /// <summary>The fund's unique superannuation identifier.</summary>
        public string Usi { get; set; }
    }

    /// <summary>An employee's registration with the super portal.</summary>
    public class LiveCardRegistrationEntity : EntityBase2, ILiveCardRegistrationProjection
    {
        public int RecordId { get; set; }

        /// <summary>
        /// The card's id is an int, while the portal's id for the same employee is kept as a
        /// string.
        /// </summary>
        public int CardId { get; set; }

        /// <summary>The portal's id of the employee.</summary>
        public string LiveSuperEmployeeId { get; set; }
    }
}

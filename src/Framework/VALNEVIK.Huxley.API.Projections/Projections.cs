using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Projections
{
    public interface IAccountProjection
    {
        int Id { get; }

        string AccountNumber { get; }

        string Name { get; }

        int AccountClassification { get; }

        bool IsHeader { get; }

        bool IsActive { get; }
    }

    /// <summary>
    /// Balance is debits less credits, as AccountBalancesQueryRepository sums it: positive for a
    /// debit balance, negative for a credit balance, and 0 for an account with no lines.
    /// </summary>
    public interface IAccountBalanceProjection
    {
        int AccountId { get; }

        decimal Balance { get; }
    }

    public interface IAccountingPropertiesProjection
    {
        int Id { get; }

        string BaseCurrencyCode { get; }

        DateTime StartOfFinancialYear { get; }
    }

    public interface ICardProjection
    {
        int Id { get; }

        CardType CardType { get; }

        string Name { get; }

        bool IsActive { get; }
    }

    public interface IJobProjection
    {
        int Id { get; }

        string Number { get; }

        string Name { get; }

        int? ParentJobId { get; }

        bool IsHeader { get; }

        bool IsActive { get; }
    }

    public interface ISequenceNumberProjection
    {
        int Id { get; }

        int BusinessEventType { get; }

        int? AccountId { get; }

        string Prefix { get; }

        /// <summary>
        /// NextNumber is the only settable member, so the next number to hand out can be written
        /// back on the projection.
        /// </summary>
        int NextNumber { get; set; }
    }

    public interface ICurrencyProjection
    {
        int Id { get; }

        string Code { get; }

        decimal ExchangeRate { get; }
    }

    public interface IBankFeedTransactionProjection
    {
        int Id { get; }

        int BusinessEventId { get; }

        DateTime DateOccurred { get; }
    }

    public interface ICompanyPreferencesProjection
    {
        int Id { get; }

        bool UseTimesheets { get; }

        DayOfWeek UseTimesheetsWeekStarts { get; }
    }

    public interface IUserPreferencesProjection
    {
        int Id { get; }
    }

    public interface IDefaultAccountSettingProjection
    {
        DefaultAccountSettingType SettingType { get; }

        /// <summary>
        /// AccountId may be null, as the setting need not name an account.
        /// </summary>
        int? AccountId { get; }
    }

    public interface ITaxCodeProjection
    {
        int Id { get; }

        string Code { get; }

        decimal Rate { get; }
    }

    public interface ICategoryProjection
    {
        int Id { get; }

        string Name { get; }
    }

    public interface IShippingMethodProjection
    {
        int Id { get; }

        string Name { get; }
    }

    public interface IReferralSourceProjection
    {
        int Id { get; }

        string Name { get; }
    }

    public interface IRoleEntitlementProjection
    {
        int Id { get; }

        string Entitlement { get; }
    }

    public interface ICompanySettingsProjection
    {
        int Id { get; }

        string CompanyName { get; }

        int CurrentFinancialYear { get; }

        int LastMonthInFinancialYear { get; }

        DateTime? LockPeriodDate { get; }

        Core.ComplianceRegion ComplianceRegion { get; }

        DateTime? SmartBillsLastRequest { get; }

        int SuperStatus { get; }

        int SuperServiceStatus { get; }
    }

    public interface ITaxTableProjection
    {
        int Id { get; }

        string Name { get; }

        /// <summary>The weekly withholding formula y = A * x - B, by weekly earnings band (ATO Schedule 1).</summary>
        List<TaxTableCoefficient> Coefficients { get; }
    }

    public interface IPayrollCategoryProjection
    {
        int Id { get; }

        string Name { get; }

        PayrollCategoryType Type { get; }

        /// <summary>Wages: the salary or hourly basis.</summary>
        PayBasis PayBasis { get; }

        /// <summary>Hourly wages: the multiple of the employee's hourly rate. Deduction: the amount per pay.</summary>
        decimal Rate { get; }

        /// <summary>
        /// Marks the amounts that superannuation categories take their CalculationBasis percentage
        /// of.
        /// </summary>
        bool IsOrdinaryTimeEarnings { get; }

        /// <summary>Superannuation: the percentage of the ordinary-time earnings.</summary>
        decimal? CalculationBasis { get; set; }

        int? ExpenseAccountId { get; }

        int? PayableAccountId { get; }

        /// <summary>How Single Touch Payroll reports the category's amounts; null when it is not set up.</summary>
        string AtoReportingCategory { get; }

        /// <summary>The category as lists show it: its name.</summary>
        string Description { get; }
    }

    public interface IEmployeePayrollCategoryRegistersProjection
    {
        int Id { get; }

        int EmployeeId { get; }

        int PayrollCategoryId { get; }

        DateTime DateOccurred { get; }

        decimal Amount { get; }

        decimal Hours { get; }

        int PayrollYear { get; }
    }

    public interface ICustomListValueProjection
    {
        int Id { get; }
    }

    public interface IEmployeeTagMappingProjection
    {
        int Id { get; }
    }

    public interface IEmploymentClassificationProjection
    {
        int Id { get; }
    }

    public interface IPayRunDocumentProjection
    {
        int Id { get; }

        string Content { get; }
    }

    public interface IEmployeePayrollDetailsEntitlementAccrualProjection
    {
        int Id { get; }

        int EmployeeId { get; }
    }

    public interface ILinkedPayrollCategoryMapProjection
    {
        int Id { get; }
    }

    public interface IPaymentMethodProjection
    {
        int Id { get; }

        string Name { get; }
    }

    public interface IBusinessEventLineProjection
    {
        int Id { get; }

        int BusinessEventId { get; }

        int AccountId { get; }

        decimal Amount { get; }

        bool IsCredit { get; }
    }

    public interface IPayrollSettingsProjection
    {
        int Id { get; }

        /// <summary>
        /// This id and DefaultFederalHoursPayrollCategoryId are passed to
        /// IPayrollCategoryQueryRepository.GetAll.
        /// </summary>
        int DefaultFederalWagesPayrollCategoryId { get; }

        int DefaultFederalHoursPayrollCategoryId { get; }

        /// <summary>The payroll year (the year in which it ends, on 30 June) that pay runs are recorded in.</summary>
        int CurrentYear { get; }

        int DefaultGrossWagesPayrollCategoryId { get; }

        int? PayRunActiveOldStack { get; }

        /// <summary>The bank account employees are paid from.</summary>
        int DefaultPayFromAccountId { get; }
    }

    public class BFCreationRuleProjection
    {
        public int BusinessEventId { get; set; }

        public int RuleId { get; set; }
    }

    public interface IItemProjection
    {
        int Id { get; }
    }

    public interface IInventoryItemProjection
    {
        int Id { get; }
    }

    public interface IInventoryPoolProjection
    {
        int Id { get; }

        int ItemId { get; }

        decimal QuantityOnHand { get; }

        InventoryPoolType PoolType { get; }
    }

    public interface ILocationProjection
    {
        int Id { get; }
    }

    public interface IEventSequenceNumberAllocationProjection
    {
        /// <summary>
        /// When the instance is built with ARLiveDynamicType, AllocatedNumbers starts as an empty
        /// List rather than null.
        /// </summary>
        IList<string> AllocatedNumbers { get; set; }
    }

    public interface IFormPaymentSettingsProjection
    {
        bool EnableMail { get; }

        bool EnableDirectDeposit { get; }
    }

    /// <summary>A saved business event as listed for linking a document to it; Amount is its total.</summary>
    public interface IBusinessEventSummaryProjection
    {
        int Id { get; set; }

        Guid LifecycleUid { get; set; }

        string Description { get; set; }

        DateTime DateOccurred { get; set; }

        int? CardId { get; set; }

        decimal Amount { get; set; }
    }

    public interface IPaymentEventProjection : IBusinessEventSummaryProjection
    {
    }

    public interface IPurchaseEventProjection : IBusinessEventSummaryProjection
    {
    }

    /// <summary>An e-mail that the e-mail service sent for the data file.</summary>
    public interface ISentEmailLogProjection
    {
        string MessageUid { get; }

        IList<string> To { get; }

        string Subject { get; }

        DateTime DateSent { get; }
    }

    /// <summary>The net activity (debits less credits) of a profit and loss account over a date range.</summary>
    public interface IAccountRegisterSummaryProjection
    {
        int AccountId { get; }

        /// <summary>
        /// Example: debits of 500 and credits of 800 over the range give -300, so an income account
        /// with net sales shows a negative amount.
        /// </summary>
        decimal Amount { get; }
    }

    public interface ICompanyDefaultFormProjection
    {
        int Id { get; }

        CompanyDefaultFormType FormType { get; }

        string FormName { get; }
    }

    public interface IIdentifierSequenceProjection : ISequenceNumberProjection
    {
    }

    /// <summary>
    /// One band of the weekly formula. Example: with A = 0.3, B = 100 and weekly earnings x =
    /// 1,000, y = 0.3 * 1,000 - 100 = 200 is withheld for the week.
    /// </summary>
    public class TaxTableCoefficient
    {
        /// <summary>The upper end of the band (weekly earnings x less than this); null for the top band.</summary>
        public decimal? WeeklyEarningsLessThan { get; set; }

        public decimal A { get; set; }

        public decimal B { get; set; }
    }

    public interface IEmployeePayrollDetailProjection
    {
        int Id { get; }

        /// <summary>The employee's card.</summary>
        int EmployeeId { get; }

        decimal AnnualSalary { get; }

        decimal HourlyRate { get; }

        PayFrequency PayFrequency { get; }

        decimal HoursInPayPeriod { get; }

        /// <summary>
        /// Refers to an ITaxTableProjection by its Id.
        /// </summary>
        int TaxTableId { get; }

        PaymentMethodEmployee PaymentMethod { get; }

        DateTime? DateOfBirth { get; }

        DateTime StartDate { get; }

        DateTime? TerminationDate { get; }

        /// <summary>The payroll categories the employee is paid with.</summary>
        IList<int> PayrollCategoryIds { get; }

        string TaxFileNumber { get; }

        /// <summary>The name on the employee's card.</summary>
        string EmployeeName { get; }
    }

    public interface ICompanyPropertyProjection
    {
        int Id { get; }

        string Name { get; }

        string Value { get; }
    }

    public interface ILicenceProjection
    {
        Guid? DataFileGuid { get; set; }
    }

    public interface IAccountIdentifierSequenceNumberAllocationProjection
    {
        int AccountId { get; set; }

        /// <summary>The ID numbers already used by the account's transactions.</summary>
        IList<string> AllocatedNumbers { get; set; }
    }

    public interface ITimesheetEntryProjection
    {
        int Id { get; }

        int EmployeeId { get; }

        int PayrollCategoryId { get; }

        DateTime Date { get; }

        decimal Hours { get; }
    }

    public interface IActivitySlipProjection
    {
        int Id { get; }

        int EmployeeId { get; }

        int PayrollCategoryId { get; }

        DateTime Date { get; }

        decimal Hours { get; }
    }

    public interface IPayrollTimesheetSummaryProjection
    {
        int EmployeeId { get; set; }

        int PayrollCategoryId { get; set; }

        decimal Hours { get; set; }
    }

    public interface IPayRunSummaryProjection
    {
        PaymentMethodEmployee PaymentMethod { get; set; }

        int TotalCount { get; set; }

        decimal TotalAmount { get; set; }

        int? AccountId { get; set; }
    }

    /// <summary>The payer of the payroll, as Single Touch Payroll reports it.</summary>
    public interface IPaymentSummaryCompanyDetailsProjection
    {
        string Abn { get; }

        string CompanyName { get; }

        string Address { get; }

        string Suburb { get; }

        string State { get; }

        string Postcode { get; }
    }

    public interface IPaymentSummaryCompanyContactDetailsProjection
    {
        string ContactName { get; }

        string ContactPhone { get; }

        string ContactEmail { get; }
    }

    /// <summary>An amount of a qualifying-earnings payroll category paid to an employee on a date.</summary>
    public interface IHistoricalQualifyingEarningsProjection
    {
        int EmployeeId { get; }

        DateTime DateOccurred { get; }

        decimal Amount { get; }
    }

    /// <summary>A superannuation liability: the superannuation payable line of a recorded pay, with the employee it is for.</summary>
    public interface IPaySuperSummaryProjection
    {
        int EmployeePaymentEventLineId { get; set; }

        /// <summary>The employee's card.</summary>
        int EmployeeId { get; set; }

        int PayrollCategoryId { get; set; }

        /// <summary>The superannuation payable account.</summary>
        int AccountId { get; set; }

        /// <summary>The date of the pay.</summary>
        DateTime DateOccurred { get; set; }

        decimal Amount { get; set; }
    }

    /// <summary>A saved pay super event with the liabilities it pays and its super portal batch.</summary>
    public interface IPaySuperEventProjection
    {
        int Id { get; set; }

        bool IsReversal { get; set; }

        int AccountId { get; set; }

        string Description { get; set; }

        string Memo { get; set; }

        DateTime DateOccurred { get; set; }

        /// <summary>Neither a reversal nor reversed.</summary>
        bool IsEditable { get; set; }

        string SuperBatchId { get; set; }

        MSuper.BatchPaymentStatus BatchPaymentStatus { get; set; }

        IList<IPaySuperSummaryProjection> Lines { get; set; }
    }

    /// <summary>An employee as the super portal registers it; LiveCardRegistrationProjection is null until it is registered.</summary>
    public interface IPaySuperEmployeeRegistrationProjection
    {
        int CardId { get; set; }

        string Name { get; set; }

        DateTime? DateOfBirth { get; set; }

        ILiveCardRegistrationProjection LiveCardRegistrationProjection { get; set; }
    }

    public interface IPaySuperEmployeeProjection : IPaySuperEmployeeRegistrationProjection
    {
    }

    public interface ILiveCardRegistrationProjection
    {
        int CardId { get; }

        /// <summary>
        /// The portal's id for the employee whose card is CardId.
        /// </summary>
        string LiveSuperEmployeeId { get; }
    }

    public interface IBatchPaymentStatusProjection
    {
        /// <summary>
        /// The id that MSuperService takes as batchPaymentId for status, authorisation, reversal
        /// and error calls.
        /// </summary>
        string BatchPaymentId { get; set; }

        MSuper.BatchPaymentStatus BatchPaymentStatus { get; set; }
    }

    /// <summary>A pay super event's super portal batch.</summary>
    public interface IBatchPaymentProjection : IBatchPaymentStatusProjection
    {
        int PaySuperRecordId { get; set; }

        string PaySuperEventId { get; set; }

        DateTime DateOccurred { get; set; }

        decimal Amount { get; set; }
    }
}

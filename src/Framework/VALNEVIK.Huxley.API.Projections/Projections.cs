using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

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
    }

    public interface IUserPreferencesProjection
    {
        int Id { get; }
    }

    public interface IDefaultAccountSettingProjection
    {
        DefaultAccountSettingType SettingType { get; }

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
    }

    public interface ITaxTableProjection
    {
        int Id { get; }
    }

    public interface IPayrollCategoryProjection
    {
        int Id { get; }

        string Name { get; }
    }

    public interface IEmployeePayrollCategoryRegistersProjection
    {
        int Id { get; }

        int EmployeeId { get; }

        int PayrollCategoryId { get; }

        DateTime DateOccurred { get; }

        decimal Amount { get; }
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

        int DefaultFederalWagesPayrollCategoryId { get; }

        int DefaultFederalHoursPayrollCategoryId { get; }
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
        System.Collections.Generic.IList<string> AllocatedNumbers { get; set; }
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

        decimal Amount { get; }
    }

    public interface ICompanyDefaultFormProjection
    {
        int Id { get; }

        VALNEVIK.Huxley.API.Enums.CompanyDefaultFormType FormType { get; }

        string FormName { get; }
    }

    public interface IIdentifierSequenceProjection : ISequenceNumberProjection
    {
    }
}

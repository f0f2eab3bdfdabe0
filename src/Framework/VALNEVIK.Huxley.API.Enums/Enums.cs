namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The BusinessEvent.Type column.</summary>
    public enum BusinessEventType
    {
        General = 1,
        CashReceipt = 5,
        CashPayment = 6,
        PurchaseBill = 8,
        EmployeePayment = 9,
        PaySuper = 10,
    }

    public enum ActionType
    {
        Withdrawal = 1,
        Deposit = 2
    }

    public enum ScheduleType
    {
        HuxleyAdjustment = 1,
        HuxleyMonthEnd = 2
    }

    /// <summary>The types of the core events, as the BusinessEvent.Type column holds them.</summary>
    public enum CoreEventType
    {
        SaleEvent = 7,
    }

    /// <summary>The identifier sequences that number events, by the BusinessEvent type of the events they number.</summary>
    public enum IdentifierSequenceEventType
    {
        SaleInvoice = 7,
        AppliedToInvoice = 8,
        PaySuper = 10,
    }

    public enum CompanyDefaultFormType
    {
        ServiceInvoice = 1,
        ItemInvoice = 2,
        ProfessionalInvoice = 3,
        Statement = 4,
        PurchaseOrder = 5,
        RemittanceAdvice = 6,
    }

    public enum PayFrequency
    {
        Weekly,
        Fortnightly,
        Monthly
    }

    public enum PaymentMethodEmployee
    {
        Cash,
        Cheque,
        Electronic
    }

    public enum PayrollCategoryType
    {
        Wages,
        Superannuation,
        Deduction,
        Tax
    }

    public enum PayBasis
    {
        Salary,
        Hourly
    }

    /// <summary>Whether payroll is ready for pay runs (Equalize), or what is missing.</summary>
    public enum PayrollSetupStatus
    {
        Equalize,
        NotSetUp,
        TaxTablesNotLoaded
    }

    public enum StpPhaseStatus
    {
        Phase1,
        Phase2
    }

    /// <summary>The company properties the code reads and writes, named by their description, else their name.</summary>
    public enum KnownCompanyProperty
    {
        CompanyTaxStatusAtStartOfPayYear,
        SuperannuationUsesATORate,
        UseATOMinimumWage,
        IsSuperContributionsCapEnabled,
        MigratingSuperannuationGuarantee2022,
        [System.ComponentModel.Description("PayFreq")]
        PayFrequency,
        MultipleEmployees,
        OtherPrioritySuperContributions,
        StpPhase2Parameters,
    }

    /// <summary>Where a pay run stands at the STP gateway.</summary>
    public enum StpPayRunStatus
    {
        Received,
        Accepted,
        Rejected
    }
}

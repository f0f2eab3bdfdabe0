namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The BusinessEvent.Type column.</summary>
    public enum BusinessEventType
    {
        General = 1,
        EmployeePayment = 8,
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
    }
}

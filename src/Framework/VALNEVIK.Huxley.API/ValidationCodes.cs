namespace VALNEVIK.Huxley.API
{
    public enum ValidationCodes
    {
        Valid = 0,
        GeneralAccountingEventNotExistAtDBAnymore,
        AccountTransferCannotFindActivityStatement,
        PropertyIsRequired,
        CannotFindSelectedId,
        GeneralJournalOutOfBalance,
        GeneralJournalRequiresTwoLines,
        AccountNotFound,
        CannotUseHeaderAccount,
        AmountMustNotBeNegative,
        JobNotFound,
        DateInClosedFinancialYear,
        PayRunHasNoEmployees,
        PayPeriodEndBeforeStart,
        EmployeeNotInPayroll,
    }
}

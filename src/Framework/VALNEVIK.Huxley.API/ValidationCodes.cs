namespace VALNEVIK.Huxley.API
{
    public enum ValidationCodes
    {
        Valid = 0,
        AllOk = Valid,
        NoError = Valid,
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
        OperationWillCreateDuplicateTransactions,
        CardNotFound,
        CurrencyNotFound,
        PaymentMethodNotFound,
        TransactionRequiresLines,
        CannotDeleteNonGeneralJournal,
        PropertyIsNull,
        LinkedDocumentNotFound_6115,
        EmailAddressIsInvalid,
        PhoneNumberIsInvalid,
    }
}

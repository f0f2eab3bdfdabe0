namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The BusinessEvent.Type column.</summary>
    public enum BusinessEventType
    {
        General = 1,
        CashReceipt = 5,
        CashPayment = 6,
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

    public enum CompanyDefaultFormType
    {
        ServiceInvoice = 1,
        ItemInvoice = 2,
        ProfessionalInvoice = 3,
        Statement = 4,
        PurchaseOrder = 5,
        RemittanceAdvice = 6,
    }
}

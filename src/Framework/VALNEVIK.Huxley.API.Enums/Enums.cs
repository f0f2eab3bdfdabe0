namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The BusinessEvent.Type column.</summary>
    public enum BusinessEventType
    {
        General = 1,
        PurchaseBill = 3,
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
}

namespace VALNEVIK.Huxley.Domain.LLBLGen.Types
{
    /// <summary>The BusinessEvent.Type column, as the ORM generates it; the same codes as API.Enums.BusinessEventType.</summary>
    public enum BusinessEventAction : byte
    {
        General = 1,
        CashReceipt = 5,
        CashPayment = 6,
    }
}

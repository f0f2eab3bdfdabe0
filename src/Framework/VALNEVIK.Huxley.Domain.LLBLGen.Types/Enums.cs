namespace VALNEVIK.Huxley.Domain.LLBLGen.Types
{
    /// <summary>Codes of the BusinessEvent.Type column.</summary>
    public enum BusinessEventAction
    {
        CashPayment = 4,
    }
}

namespace VALNEVIK.ARLive.API.Enums
{
    /// <summary>The payment business events, as the BusinessEvent.Type column holds them.</summary>
    public enum PaymentBusiness
    {
        PaySuper = 10,
    }
}

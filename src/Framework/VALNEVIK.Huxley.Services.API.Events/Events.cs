using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Services.API.Events
{
    public interface ISAPIGeneralAccountingEvent : IGeneralAccountingEvent
    {
    }

    public interface ISAPICashReceiptEvent : ICashReceiptEvent
    {
    }

    public interface ISAPICashPaymentEvent : ICashPaymentEvent
    {
    }

    public interface ISAPISaleEvent : ISaleEvent
    {
    }

    public interface ISAPIPurchaseEvent : IPurchaseEvent
    {
    }

    public interface ISAPIEmployeePaymentEvent : IGeneralAccountingEvent
    {
        /// <summary>The employee's card.</summary>
        int? CardId { get; set; }

        /// <summary>The bank account the pay is made from.</summary>
        int? AccountId { get; set; }

        decimal? CachedAmount { get; set; }

        byte? EmployeePaymentMethod { get; set; }

        /// <summary>The payment's unique id (the business event's Uid).</summary>
        System.Guid? UID { get; set; }
    }
}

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
}

using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Services.API.Events
{
    public interface ISAPIGeneralAccountingEvent : IGeneralAccountingEvent
    {
    }

    public interface ISAPISaleEvent : ISaleEvent
    {
    }

    public interface ISAPIPurchaseEvent : IPurchaseEvent
    {
    }
}

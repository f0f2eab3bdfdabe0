using System;

namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    /// <summary>Which cash payments to list; an unset value does not filter.</summary>
    public interface IGetPaymentEventsFilter
    {
        DateTime? DateFrom { get; set; }

        DateTime? DateTo { get; set; }

        int? CardId { get; set; }
    }
}

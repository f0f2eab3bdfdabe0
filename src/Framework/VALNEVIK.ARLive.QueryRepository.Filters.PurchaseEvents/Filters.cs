using System;

namespace VALNEVIK.ARLive.QueryRepository.Filters.PurchaseEvents
{
    /// <summary>Which purchase bills to list; an unset value does not filter.</summary>
    public interface IGetPurchaseEventsFilter
    {
        /// <summary>
        /// DateFrom and DateTo are independent; setting one bounds only that side.
        /// </summary>
        DateTime? DateFrom { get; set; }

        DateTime? DateTo { get; set; }

        int? CardId { get; set; }
    }
}

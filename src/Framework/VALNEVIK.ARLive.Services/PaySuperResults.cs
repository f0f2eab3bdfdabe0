using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.ARLive.Services
{
    /// <summary>The unpaid superannuation liabilities, and the ID number of the next pay super event.</summary>
    public class PaySuperannuationContainerResult
    {
        public IList<IPaySuperSummaryProjection> PaySuperannuationSummaryList { get; set; }

        public string NextEventId { get; set; }
    }

    [Serializable]
    public class ManagePaymentsContainerResult
    {
        public IList<IBatchPaymentProjection> BatchPayments { get; set; }
    }
}

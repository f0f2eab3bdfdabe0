/*
 * Bundles a superannuation event, its summary projections, a next-event identifier and a batch
 * payment into one settable holder with no logic of its own.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.API.Projections;
using System.Collections.Generic;

namespace VALNEVIK.ARLive.Services
{
    public class PaySuperannuationEventResult
    {
        public IPaySuperannuationEvent PaySuperannuationEvent { get; set; }
        /// <summary>
        /// No list is created here, so this stays null until a caller assigns one.
        /// </summary>
        public IList<IPaySuperSummaryProjection> PaySuperannuationSummaryList { get; set; }
        public string NextEventId { get; set; }
        public SuperBatchPayment BatchPayment { get; set; }
    }
}

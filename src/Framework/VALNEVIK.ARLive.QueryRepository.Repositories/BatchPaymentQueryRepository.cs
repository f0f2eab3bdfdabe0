/*
 * Builds one batch payment projection per super portal event info row, keyed by that row's record
 * id. Every business event is loaded into a dictionary first, so each row can look up its event's
 * description, date and cached amount in memory.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class BatchPaymentQueryRepository
    {
        /// <summary>The super portal batches of the pay super events, with their last known status, by row.</summary>
        public IDictionary<int, IBatchPaymentProjection> GetAll(IExecutionContext executionContext)
        {
            var events = executionContext.Connection.Table<BusinessEventEntity>().ToDictionary(e => e.RecordId);
            return executionContext.Connection.Table<SuperPortalEventInfoEntity>().ToDictionary(i => i.RecordId, i =>
            {
                var batch = ARLiveDynamicType<IBatchPaymentProjection>.NewInstance();
                batch.BatchPaymentId = i.SuperBatchId;
                batch.BatchPaymentStatus = new BatchPaymentStatus(i.StatusCode, i.Status);
                batch.PaySuperRecordId = i.BusinessEventId;
                // The indexer throws KeyNotFoundException if a row names an event that is not in
                // the table.
                batch.PaySuperEventId = events[i.BusinessEventId].Description;
                batch.DateOccurred = events[i.BusinessEventId].DateOccurred;
                // A null cached amount becomes zero.
                batch.Amount = events[i.BusinessEventId].CachedAmount.GetValueOrDefault();
                return batch;
            });
        }
    }
}

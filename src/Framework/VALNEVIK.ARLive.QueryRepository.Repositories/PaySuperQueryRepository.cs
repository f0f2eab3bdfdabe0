/*
 * Loads one saved pay super event and builds its projection. The header fields come from the
 * event. The super portal batch and its payment status come from the event's portal info. There is
 * one summary line for each liability the event pays. RecordNotFound is thrown when the id is
 * missing or belongs to another event type.
 */
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class PaySuperQueryRepository
    {
        /// <summary>A saved pay super event with the liabilities it pays and its super portal batch.</summary>
        public IPaySuperEventProjection GetPaySuperEventById(IExecutionContext executionContext, int id)
        {
            // All events are loaded because editability and each line's pay are resolved from this
            // map.
            var events = executionContext.Connection.Table<BusinessEventEntity>().ToDictionary(e => e.RecordId);
            if (!events.TryGetValue(id, out var paySuper) || paySuper.Type != (byte)BusinessEventType.PaySuper)
            {
                throw new HuxleyApplicationException(ExceptionCodes.RecordNotFound);
            }

            var lines = executionContext.Connection.Table<BusinessEventLineEntity>().ToDictionary(l => l.RecordId);
            var info = executionContext.Connection.Table<SuperPortalEventInfoEntity>().FirstOrDefault(i => i.BusinessEventId == id);
            var result = ARLiveDynamicType<IPaySuperEventProjection>.NewInstance();
            result.Id = id;
            result.IsReversal = paySuper.ReversalBusinessEventId.HasValue;
            result.AccountId = paySuper.AccountId.GetValueOrDefault();
            result.Description = paySuper.Description;
            result.Memo = paySuper.Memo;
            result.DateOccurred = paySuper.DateOccurred;
            // The event is editable only if it is not itself a reversal and no event reverses it.
            result.IsEditable = !result.IsReversal && events.Values.All(e => e.ReversalBusinessEventId != id);
            result.SuperBatchId = info?.SuperBatchId;
            // Both batch fields stay null when the event has no portal info row.
            result.BatchPaymentStatus = info == null ? null : new BatchPaymentStatus(info.StatusCode, info.Status);
            // Only lines that point at a pay line are counted. Each is summarised with the
            // liability's pay details but with this event's own amount, so the amount shown is the
            // one this event pays.
            result.Lines = lines.Values.Where(l => l.BusinessEventId == id && l.EmployeePaymentEventLineId.HasValue)
                .Select(l =>
                {
                    // Throws KeyNotFoundException if the referenced pay line is not in the file.
                    var liability = lines[l.EmployeePaymentEventLineId.Value];
                    return PaySuperSummaryQueryRepository.Summary(liability, events[liability.BusinessEventId], l.Amount);
                })
                .ToList();
            return result;
        }
    }
}

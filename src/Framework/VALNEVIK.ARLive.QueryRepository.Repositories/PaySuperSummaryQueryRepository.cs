/*
 * Works out which superannuation liabilities of employee pays are still unpaid, and formats a
 * liability as a summary projection that the pay super query also uses.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class PaySuperSummaryQueryRepository
    {
        /// <summary>
        /// The unpaid superannuation liabilities by pay line: the superannuation payable lines of recorded pays that no pay
        /// super event pays (one that is neither a reversal nor reversed).
        /// </summary>
        public IDictionary<int, IPaySuperSummaryProjection> GetAll(IExecutionContext executionContext)
        {
            var events = executionContext.Connection.Table<BusinessEventEntity>().ToDictionary(e => e.RecordId);
            var paySupers = events.Values.Where(e => e.Type == (byte)BusinessEventType.PaySuper).ToList();
            // A pay super counts as paying only if it is not a reversal and no other pay super
            // reverses it. Example: if pay super 10 is reversed by 11, neither is paying, so the
            // liabilities 10 paid count as unpaid again.
            var paying = paySupers.Where(e => e.ReversalBusinessEventId == null && paySupers.All(r => r.ReversalBusinessEventId != e.RecordId))
                .Select(e => e.RecordId).ToList();
            // The ids are cast to int? so Contains can take a line's nullable PayrollCategoryId;
            // lines with no category never match.
            var superCategories = executionContext.Connection.Table<PayrollCategoryEntity>().Where(c => c.Type == PayrollCategoryType.Superannuation)
                .Select(c => (int?)c.RecordId).ToList();
            var lines = executionContext.Connection.Table<BusinessEventLineEntity>().ToList();
            // Collects the pay lines that paying events point at; null entries never equal a
            // RecordId.
            var paid = lines.Where(l => paying.Contains(l.BusinessEventId)).Select(l => l.EmployeePaymentEventLineId).ToList();
            // A liability is a credit line of a superannuation category, on an employee payment
            // event, whose id is not among the paid ones. Its full amount is used as the amount
            // due.
            return lines.Where(l => l.IsCredit && superCategories.Contains(l.PayrollCategoryId) && !paid.Contains(l.RecordId)
                    && events[l.BusinessEventId].Type == (byte)BusinessEventType.EmployeePayment)
                .ToDictionary(l => l.RecordId, l => Summary(l, events[l.BusinessEventId], l.Amount));
        }

        /// <summary>A liability (a pay's superannuation payable line) with the amount that is due or paid.</summary>
        internal static IPaySuperSummaryProjection Summary(BusinessEventLineEntity liability, BusinessEventEntity pay, decimal amount)
        {
            // EmployeeId and PayrollCategoryId become 0 when the pay has no card or the line has
            // no category.
            var summary = ARLiveDynamicType<IPaySuperSummaryProjection>.NewInstance();
            summary.EmployeePaymentEventLineId = liability.RecordId;
            summary.EmployeeId = pay.CardId.GetValueOrDefault();
            summary.PayrollCategoryId = liability.PayrollCategoryId.GetValueOrDefault();
            summary.AccountId = liability.AccountId;
            summary.DateOccurred = pay.DateOccurred;
            summary.Amount = amount;
            return summary;
        }
    }
}

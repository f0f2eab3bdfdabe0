/*
 * Returns the payment methods whose record ids are in the array, cast to projections and
 * materialised as a list.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class PaymentMethodQueryRepository
    {
        public IEnumerable<IPaymentMethodProjection> GetPaymentMethodByIds(IExecutionContext executionContext, int[] ids)
        {
            // Ids that match no method are skipped, and the list follows table order, not the
            // order of the ids.
            return executionContext.Connection.Table<PaymentMethodEntity>()
                .Where(m => ids.Contains(m.RecordId))
                .Cast<IPaymentMethodProjection>()
                .ToList();
        }
    }
}

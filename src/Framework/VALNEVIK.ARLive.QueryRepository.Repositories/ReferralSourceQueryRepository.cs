/*
 * Loads every referral source as a projection keyed by its record id; an empty table gives an
 * empty dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class ReferralSourceQueryRepository
    {
        public IDictionary<int, IReferralSourceProjection> GetAll(IExecutionContext executionContext)
        {
            return executionContext.Connection.Table<ReferralSourceEntity>().ToDictionary(e => e.RecordId, e => (IReferralSourceProjection)e);
        }
    }
}

/*
 * Returns the lines of the given business events, keyed by line record id, as small private
 * projection objects built from the entities rather than the entities themselves.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class BusinessEventLineQueryRepository
    {
        public IDictionary<int, IBusinessEventLineProjection> GetBusinessEventLineByOriginalEventIds(IExecutionContext executionContext, int[] businessEventIds)
        {
            return executionContext.Connection.Table<BusinessEventLineEntity>()
                .Where(l => businessEventIds.Contains(l.BusinessEventId))
                .ToDictionary(
                    l => l.RecordId,
                    l => (IBusinessEventLineProjection)new BusinessEventLine { Id = l.RecordId, BusinessEventId = l.BusinessEventId, AccountId = l.AccountId, Amount = l.Amount, IsCredit = l.IsCredit });
        }

        /// <summary>
        /// Settable holder for the five line values taken from an entity.
        /// </summary>
        private class BusinessEventLine : IBusinessEventLineProjection
        {
            public int Id { get; set; }

            public int BusinessEventId { get; set; }

            public int AccountId { get; set; }

            public decimal Amount { get; set; }

            public bool IsCredit { get; set; }
        }
    }
}

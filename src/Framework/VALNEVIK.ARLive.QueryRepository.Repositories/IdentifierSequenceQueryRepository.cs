using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class IdentifierSequenceQueryRepository
    {
        /// <summary>Every identifier sequence of the file, those of business event types and those of accounts, by id.</summary>
        public IDictionary<int, IIdentifierSequenceProjection> GetAllSequences(IExecutionContext executionContext)
        {
            return executionContext.Connection.Table<IdentifierSequenceEntity>().ToDictionary(e => e.RecordId, e => (IIdentifierSequenceProjection)e);
        }
    }
}

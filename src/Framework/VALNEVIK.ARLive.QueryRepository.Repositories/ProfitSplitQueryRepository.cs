using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Entities.ProfitSplit;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class ProfitSplitQueryRepository
    {
        public IDictionary<int, IProfitSplit> GetAll(IExecutionContext executionContext)
        {
            return executionContext.Connection.Table<ProfitSplitEntity>().ToDictionary(e => e.RecordId, e => (IProfitSplit)e);
        }
    }
}

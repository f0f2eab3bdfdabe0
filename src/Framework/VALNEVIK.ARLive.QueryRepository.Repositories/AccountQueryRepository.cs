using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class AccountQueryRepository
    {
        public IDictionary<int, IAccountProjection> GetAll(IExecutionContext executionContext)
        {
            return executionContext.Connection.Table<AccountEntity>().ToDictionary(e => e.RecordId, e => (IAccountProjection)e);
        }
    }
}

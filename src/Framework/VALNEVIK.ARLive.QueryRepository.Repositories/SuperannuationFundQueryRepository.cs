using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Services.API.PayrollAU.Entities;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class SuperannuationFundQueryRepository
    {
        /// <summary>The saved fund; null when there is none with the id.</summary>
        public ISAPISuperannuationFund GetById(IExecutionContext executionContext, int id)
        {
            return executionContext.Connection.Table<SuperannuationFundEntity>().FirstOrDefault(f => f.RecordId == id);
        }
    }
}

/*
 * Reads the company details for payment summaries as the first row of their table, returned as a
 * projection, or null when the table is empty.
 */
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.QueryRepository.API.Repositories;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class PaymentSummaryCompanyDetailsRepository : IPaymentSummaryCompanyDetailsQueryRepository
    {
        public IPaymentSummaryCompanyDetailsProjection GetCompanyDetailsProjection(IExecutionContext executionContext)
        {
            return executionContext.Connection.Table<PaymentSummaryCompanyDetailsEntity>().FirstOrDefault();
        }
    }
}

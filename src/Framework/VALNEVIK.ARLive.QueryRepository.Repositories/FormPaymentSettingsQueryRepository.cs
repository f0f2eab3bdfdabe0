/*
 * Reads the file's form payment settings as a projection by taking the first row of their table.
 */
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class FormPaymentSettingsQueryRepository
    {
        public IFormPaymentSettingsProjection GetFormPaymentSettings(IExecutionContext executionContext)
        {
            // FirstOrDefault yields null when the table is empty.
            return executionContext.Connection.Table<FormPaymentSettingsEntity>().FirstOrDefault();
        }
    }
}

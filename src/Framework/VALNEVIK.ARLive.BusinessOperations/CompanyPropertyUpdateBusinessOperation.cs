/*
 * Writes one company property as a name and value pair. When its operations are enumerated, it
 * looks up a saved property with the same Name. It then yields one save that updates that row, or
 * that inserts a new row when none exists.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.BusinessOperationProcessor;
using VALNEVIK.ARLive.DatabaseOperations.LLBLGen;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.BusinessOperations
{
    public class CompanyPropertyUpdateBusinessOperation : IMapsToDatabaseOperations
    {
        public CompanyPropertyUpdateBusinessOperation(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; }

        public string Value { get; }

        public IEnumerable<IDatabaseCommandOperation> MapToDatabaseOperations(IExecutionContext executionContext)
        {
            // When several rows share the name, the first one found is updated. When none does,
            // saved is null and the row is inserted with RecordId 0.
            var saved = executionContext.Connection.Table<CompanyPropertyEntity>().FirstOrDefault(p => p.Name == this.Name);
            yield return new SaveEntityOperation<CompanyPropertyEntity>(new CompanyPropertyEntity
            {
                IsNew = saved == null,
                RecordId = saved?.RecordId ?? 0,
                Name = this.Name,
                Value = this.Value
            });
        }
    }
}

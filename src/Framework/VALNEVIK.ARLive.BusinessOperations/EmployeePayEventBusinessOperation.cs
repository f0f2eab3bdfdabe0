/*
 * Saves one employee pay event row. It copies the fields of an IEmployeePayEvent into an
 * EmployeePayEventEntity and yields a single save of it when its database operations are
 * enumerated.
 */
using System.Collections.Generic;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.BusinessOperationProcessor;
using VALNEVIK.ARLive.DatabaseOperations.LLBLGen;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.BusinessOperations
{
    /// <summary>Saves a pay event: a new one (no id) is inserted, a loaded one updated.</summary>
    public class EmployeePayEventBusinessOperation : IMapsToDatabaseOperations
    {
        public EmployeePayEventBusinessOperation(IEmployeePayEvent payEvent)
        {
            this.PayEvent = payEvent;
        }

        public IEmployeePayEvent PayEvent { get; }

        /// <summary>
        /// Reads nothing from the execution context; the row is built only from PayEvent.
        /// </summary>
        public IEnumerable<IDatabaseCommandOperation> MapToDatabaseOperations(IExecutionContext executionContext)
        {
            // Id 0 inserts a new row, and any other id updates the row with that record id: Id 15
            // gives RecordId 15 and IsNew false. The entity's BusinessEventId comes from
            // EmployeePaymentEventId.
            yield return new SaveEntityOperation<EmployeePayEventEntity>(new EmployeePayEventEntity
            {
                IsNew = this.PayEvent.Id == 0,
                RecordId = this.PayEvent.Id,
                BusinessEventId = this.PayEvent.EmployeePaymentEventId,
                PayrunId = this.PayEvent.PayrunId,
                EventType = this.PayEvent.EventType,
                CreationDate = this.PayEvent.CreationDate,
                IsAdjustment = this.PayEvent.IsAdjustment,
                ProcessDate = this.PayEvent.ProcessDate,
                ProcessUser = this.PayEvent.ProcessUser
            });
        }
    }
}

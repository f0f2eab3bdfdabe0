/*
 * Adds a pay event record under each new employee payment business event save, but only while the
 * tree's scope says the company is STP registered.
 */
using System;
using VALNEVIK.ARLive.DatabaseOperations.LLBLGen;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.DatabaseOperationProcessor.LLBLGen
{
    /// <summary>When the company is registered for Single Touch Payroll, records a pay event of the pay run for each new employee pay.</summary>
    public class EmployeePayEventDatabaseOperationVisitor : ApplyVisitor<IDatabaseCommandOperation>
    {
        public override void Visit(Tree<IDatabaseCommandOperation> node)
        {
            // Updates of existing events, other event types and companies whose scope flag is not
            // set add nothing.
            if (!(node.Item is SaveEntityOperation<BusinessEventEntity> save) || !save.Entity.IsNew
                || save.Entity.Type != (byte)BusinessEventType.EmployeePayment
                || !node.GetScopedValue<ScopedValues, bool>(ScopedValues.IsStpRegistered, false))
            {
                return;
            }

            // The record becomes a child of the event save; its pay run id and adjustment flag
            // come from the scope, and its creation time is the current UTC time.
            node.AddChild(new SaveEntityOperation<EmployeePayEventEntity>(new EmployeePayEventEntity
            {
                PayrunId = node.GetScopedValue<ScopedValues, Guid>(ScopedValues.PayrunId, false),
                EventType = "Created",
                CreationDate = DateTime.UtcNow,
                IsAdjustment = node.GetScopedValue<ScopedValues, bool>(ScopedValues.AdjustmentPayrun, false)
            }));
        }
    }
}

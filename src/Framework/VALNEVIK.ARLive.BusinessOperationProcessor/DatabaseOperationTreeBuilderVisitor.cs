/*
 * Builds the database operation tree from a business operation tree, one business node at a time.
 * The root becomes a RootDatabaseOperation, and a supplier number update becomes a save of the
 * loaded card. Operations that make their own database operations are asked for them. An insert,
 * update or delete of a business event or of an LLBLGen entity becomes a save or delete of its
 * rows. A business event's lines become child saves under the event's save, and every other
 * operation maps to an empty sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SD.LLBLGen.Pro.ORMSupportClasses;
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.ARLive.DatabaseOperations.LLBLGen;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessOperationProcessor
{
    /// <summary>
    /// Maps business operations to database operations: a business event to its BusinessEvent row with its lines, an
    /// entity (such as an identifier sequence) to its own row. Operations that write nothing map to nothing.
    /// </summary>
    public class DatabaseOperationTreeBuilderVisitor : MapVisitor<IBusinessOperation, IDatabaseCommandOperation>
    {
        /// <summary>
        /// The cases are tried in order, and the first match decides the result.
        /// </summary>
        public override IEnumerable<Tree<IDatabaseCommandOperation>> Map(Tree<IBusinessOperation> node)
        {
            // Any parentless node maps to the database root, whatever operation it holds.
            if (node.Parent == null)
            {
                return new[] { new Tree<IDatabaseCommandOperation>(new RootDatabaseOperation()) };
            }

            // Needs its own case because this operation implements neither
            // IMapsToDatabaseOperations nor IAggregateOperation, so the later checks would map it
            // to nothing.
            if (node.Item is BusinessOperations.SupplierAbnUpdateBusinessOperation abnUpdate)
            {
                return new[] { MapSupplierAbnUpdate(node, abnUpdate) };
            }

            // ToList enumerates the operation's iterator at once, so any table reads inside
            // MapToDatabaseOperations run now, with this node's execution context.
            if (node.Item is IMapsToDatabaseOperations named)
            {
                return named.MapToDatabaseOperations(node.GetExecutionContext())
                    .Select(o => new Tree<IDatabaseCommandOperation>(o)).ToList();
            }

            // Requests to outside services, pay run nodes and the other operations without
            // aggregates end here with no database operations.
            if (!(node.Item is IAggregateOperation operation))
            {
                return Enumerable.Empty<Tree<IDatabaseCommandOperation>>();
            }

            // Compares the open generic type, so a delete of any aggregate type is recognised. The
            // call needs the item's type to be generic, as the three operation classes in
            // AggregateOperations are.
            var isDelete = node.Item.GetType().GetGenericTypeDefinition() == typeof(DeleteBusinessOperation<>);
            switch (operation.Aggregate)
            {
                // A delete only needs the event's id; it is marked as not new so that it targets
                // the stored row.
                case BusinessEvent businessEvent when isDelete:
                    return new[] { new Tree<IDatabaseCommandOperation>(new DeleteEntityOperation<BusinessEventEntity>(new BusinessEventEntity { RecordId = businessEvent.Id, IsNew = false })) };
                case BusinessEvent businessEvent:
                    // For an insert the Original is null, and the cast of null gives null, which
                    // MapBusinessEvent reads as a new event.
                    return new[] { MapBusinessEvent(businessEvent, (BusinessEvent)operation.Original) };
                case EntityBase2 entity:
                    // Makes SaveEntityOperation or DeleteEntityOperation closed over the entity's
                    // runtime type, for example SaveEntityOperation<CardEntity> for a card.
                    return new[] { new Tree<IDatabaseCommandOperation>(NewOperation(isDelete ? typeof(DeleteEntityOperation<>) : typeof(SaveEntityOperation<>), entity)) };
                default:
                    return Enumerable.Empty<Tree<IDatabaseCommandOperation>>();
            }
        }

        /// <summary>
        /// An update must pass the saved original: a null original makes the event a new row with
        /// RecordId 0, and it also makes every line new.
        /// </summary>
        private static Tree<IDatabaseCommandOperation> MapBusinessEvent(BusinessEvent businessEvent, BusinessEvent original)
        {
            // Uid and LifecycleUid keep the event's own value when it is not empty. Otherwise they
            // take the original's value, and only when there is no original do they get a fresh
            // Guid. For example, an update with an empty Uid keeps the stored Uid, while an insert
            // with an empty Uid gets a new one.
            var entity = new BusinessEventEntity
            {
                IsNew = original == null,
                RecordId = original == null ? 0 : businessEvent.Id,
                Type = businessEvent.Type,
                Description = businessEvent.Description,
                Memo = businessEvent.Memo,
                DateOccurred = businessEvent.DateOccurred,
                CardId = businessEvent.CardId,
                ForeignCurrencyId = businessEvent.ForeignCurrencyId,
                SourceTemplateId = businessEvent.SourceTemplateId,
                ReversalBusinessEventId = businessEvent.ReversalBusinessEventId,
                IsPreviousFinancialYear = businessEvent.IsPreviousFinancialYear,
                Uid = businessEvent.Uid != Guid.Empty ? businessEvent.Uid : original?.Uid ?? Guid.NewGuid(),
                LifecycleUid = businessEvent.LifecycleUid != Guid.Empty ? businessEvent.LifecycleUid : original?.LifecycleUid ?? Guid.NewGuid(),
                AccountId = businessEvent.AccountId,
                CachedAmount = businessEvent.CachedAmount,
                EmployeePaymentMethod = businessEvent.EmployeePaymentMethod
            };
            // The event's save is the parent, and each line's save is added below it as a child.
            var tree = new Tree<IDatabaseCommandOperation>(new SaveEntityOperation<BusinessEventEntity>(entity));
            // Ids of the lines already stored; a line keeps its record id only if it is in this
            // list.
            var savedLineIds = original?.Lines.Select(l => l.Id).ToList() ?? new List<int>();
            // Lines are renumbered from 1 in the order of businessEvent.Lines, so three lines get
            // 1, 2 and 3 whatever numbers they had before.
            var lineNumber = 0;
            foreach (var line in businessEvent.Lines)
            {
                // Lines that are not item lines get a null ItemId and a Quantity of 0. Only a
                // PaySuperannuationLine gets an EmployeePaymentEventLineId.
                tree.AddChild(new SaveEntityOperation<BusinessEventLineEntity>(new BusinessEventLineEntity
                {
                    IsNew = !savedLineIds.Contains(line.Id),
                    RecordId = savedLineIds.Contains(line.Id) ? line.Id : 0,
                    LineNumber = ++lineNumber,
                    AccountId = line.AccountId,
                    Amount = line.Amount,
                    IsCredit = line.IsCredit,
                    JobId = line.JobId,
                    TaxCodeId = line.TaxCodeId,
                    Memo = line.Memo,
                    ItemId = (line as Huxley.API.Entities.Lines.IItemLine)?.ItemId,
                    Quantity = (line as Huxley.API.Entities.Lines.IItemLine)?.Quantity ?? 0,
                    PayrollCategoryId = line.PayrollCategoryId,
                    Hours = line.Hours,
                    EmployeePaymentEventLineId = (line as PaySuperannuationLine)?.EmployeePaymentEventLineId
                }));
            }

            return tree;
        }

        /// <summary>Saves the supplier's card with the business number that the operation gives.</summary>
        private static Tree<IDatabaseCommandOperation> MapSupplierAbnUpdate(Tree<IBusinessOperation> node, BusinessOperations.SupplierAbnUpdateBusinessOperation update)
        {
            // Single throws unless exactly one card has this RecordId.
            var card = node.GetExecutionContext()
                .Connection.Table<CardEntity>().Single(c => c.RecordId == update.CardId);
            // A null number keeps the stored value, while an empty string does replace it; the two
            // numbers are handled separately.
            card.Abn = update.Abn ?? card.Abn;
            card.NzBusinessNumber = update.NzBusinessNumber ?? card.NzBusinessNumber;
            return new Tree<IDatabaseCommandOperation>(new SaveEntityOperation<CardEntity>(card));
        }

        private static IDatabaseCommandOperation NewOperation(Type operationType, EntityBase2 entity)
        {
            // Uses the constructor that takes the entity; operationType must be an open generic
            // type with one type parameter.
            return (IDatabaseCommandOperation)Activator.CreateInstance(operationType.MakeGenericType(entity.GetType()), entity);
        }
    }
}

/*
 * For an aggregate operation on a BusinessEvent or CompanyPreferencesEntity, it serializes the
 * operation kind, the aggregate's type name and the aggregate itself with System.Text.Json. Any
 * other operation gives null.
 */
using System.Text.Json;
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.Huxley.Utilities.EventEmitter
{
    /// <summary>Turns a saved or deleted business event or company preferences into the JSON payload of a save-change event; other operations give null.</summary>
    public class BusinessOperationConverter
    {
        public string Convert(IBusinessOperation operation)
        {
            if (!(operation is IAggregateOperation aggregateOperation) || !(aggregateOperation.Aggregate is BusinessEvent || aggregateOperation.Aggregate is CompanyPreferencesEntity))
            {
                return null;
            }

            // The kind is the part of the type name before "BusinessOperation", so
            // InsertBusinessOperation`1 gives Insert. A type name without "BusinessOperation"
            // makes IndexOf return -1, and Substring then throws.
            var action = operation.GetType().Name.Substring(0, operation.GetType().Name.IndexOf("BusinessOperation"));
            return JsonSerializer.Serialize(new
            {
                Action = action,
                Type = aggregateOperation.Aggregate.GetType().Name,
                Aggregate = aggregateOperation.Aggregate
            });
        }
    }

    public static class EventTypeConstants
    {
        public const string TransactionDetailsEventType = "TransactionDetails";

        public const string CompanyPreferencesEventType = "CompanyPreferences";
    }
}

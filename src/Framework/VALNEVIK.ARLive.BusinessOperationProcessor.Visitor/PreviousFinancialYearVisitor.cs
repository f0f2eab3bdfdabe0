/*
 * For each aggregate operation on a business event that is not a delete, compares the event's
 * DateOccurred with the start of the financial year from the scoped company settings. The
 * IsPreviousFinancialYear flag is then set on the event itself, so the saved aggregate carries it.
 */
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>Marks each business event that is saved with a date before the current financial year as a previous-year entry.</summary>
    public class PreviousFinancialYearVisitor : ApplyVisitor<IBusinessOperation>
    {
        public override void Visit(Tree<IBusinessOperation> node)
        {
            if (node.Item is IAggregateOperation operation && operation.Aggregate is BusinessEvent businessEvent
                && node.Item.GetType().GetGenericTypeDefinition() != typeof(DeleteBusinessOperation<>))
            {
                var settings = node.GetScopedValue<ScopedValues, ICompanySettingsProjection>(ScopedValues.CompanySettingsProjection);
                // The comparison is strict, so an event dated exactly at the start of the year
                // counts as current.
                businessEvent.IsPreviousFinancialYear = businessEvent.DateOccurred < settings.GetStartOfFinancialYear();
            }
        }
    }
}

using System.Collections.Generic;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>Numbers each new business event still without an ID number from the identifier sequence of its bank account (e.g. cheque numbers).</summary>
    public class AccountIdentifierSequenceVisitor : SequenceNumberVisitor
    {
        protected override ScopedValues[] Keys
        {
            get { return new[] { ScopedValues.AccountIdentifierSequenceNumbersProjections, ScopedValues.AccountSequenceNumbers }; }
        }

        /// <summary>The ID numbers that the saved events of the event's account already have.</summary>
        protected override IList<string> AllocatedNumbers(Tree<IBusinessOperation> node, BusinessEvent businessEvent)
        {
            var allocations = node.GetFirstScopedValue<IDictionary<int, IAccountIdentifierSequenceNumberAllocationProjection>>(
                ScopedValues.AccountSequenceNumberAllocation);
            return allocations != null && allocations.TryGetValue(businessEvent.AccountId ?? 0, out var allocation) ? allocation.AllocatedNumbers : null;
        }

        protected override int? SequenceOf(BusinessEvent businessEvent)
        {
            return businessEvent.AccountId;
        }
    }
}

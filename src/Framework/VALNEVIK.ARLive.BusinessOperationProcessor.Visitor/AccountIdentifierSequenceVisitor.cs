using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>
    /// Gives each new payment without an ID number the next number of its bank account's sequence (cheque numbers),
    /// passing over the numbers the account has already used, and saves the advanced sequences.
    /// </summary>
    public class AccountIdentifierSequenceVisitor : ApplyVisitor<IBusinessOperation>
    {
        private readonly HashSet<ISequenceNumberProjection> advanced = new HashSet<ISequenceNumberProjection>();

        public override void Visit(Tree<IBusinessOperation> node)
        {
            if (!(node.Item is IAggregateOperation operation) || !(operation.Aggregate is BusinessEvent businessEvent)
                || node.Item.GetType().GetGenericTypeDefinition() != typeof(InsertBusinessOperation<>)
                || !string.IsNullOrEmpty(businessEvent.Description) || !businessEvent.AccountId.HasValue)
            {
                return;
            }

            var sequences = node.GetScopedValue<ScopedValues, IDictionary<int, ISequenceNumberProjection>>(ScopedValues.AccountSequenceNumbers, false);
            if (sequences == null || !sequences.TryGetValue(businessEvent.AccountId.Value, out var sequence))
            {
                return;
            }

            var allocations = node.GetScopedValue<ScopedValues, IDictionary<int, IAccountIdentifierSequenceNumberAllocationProjection>>(ScopedValues.AccountSequenceNumberAllocation, false);
            var used = allocations != null && allocations.TryGetValue(businessEvent.AccountId.Value, out var allocation) ? allocation.AllocatedNumbers : new List<string>();
            do
            {
                businessEvent.Description = sequence.Prefix + sequence.NextNumber.ToString().PadLeft(8 - sequence.Prefix.Length, '0');
                sequence.NextNumber++;
            }
            while (used.Contains(businessEvent.Description));

            if (this.advanced.Add(sequence))
            {
                node.Root.AddChild(new UpdateBusinessOperation<ISequenceNumberProjection>(sequence, sequence));
            }
        }
    }
}

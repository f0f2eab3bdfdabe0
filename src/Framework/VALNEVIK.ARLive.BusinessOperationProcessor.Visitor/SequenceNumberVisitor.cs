/*
 * For each insert of a business event with an empty Description, finds the identifier sequences
 * stored in scope under the first key that has them, and picks the event's sequence. The next
 * number not already allocated is written into Description, and the sequence's NextNumber is
 * advanced in place. Each sequence touched gets one update operation at the tree root. Keys,
 * AllocatedNumbers and SequenceOf are virtual, so a subclass can change where sequences and
 * allocated numbers come from and how an event picks its sequence.
 */
using System.Collections.Generic;
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>
    /// Gives each new business event without an ID number the next number of its type's identifier sequence, and
    /// saves the advanced sequences.
    /// </summary>
    public class SequenceNumberVisitor : ApplyVisitor<IBusinessOperation>
    {
        /// <summary>The keys under which the container services store the identifier sequences.</summary>
        private static readonly ScopedValues[] SequenceKeys =
        {
            ScopedValues.SequenceNumberDictionary,
            ScopedValues.SequenceNumberProjection,
            ScopedValues.CurrentIdentifierSequenceNumbers,
            ScopedValues.SequenceNumbersProjections,
            ScopedValues.IdentifierSequenceNumbersByType,
            ScopedValues.SequenceNumbers,
            ScopedValues.IdentifierSequenceNumbers,
        };

        /// <summary>
        /// Kept across visits, so a sequence used by several events in one tree gets only one
        /// update.
        /// </summary>
        private readonly HashSet<ISequenceNumberProjection> advanced = new HashSet<ISequenceNumberProjection>();

        public override void Visit(Tree<IBusinessOperation> node)
        {
            if (!(node.Item is IAggregateOperation operation) || !(operation.Aggregate is BusinessEvent businessEvent)
                || node.Item.GetType().GetGenericTypeDefinition() != typeof(InsertBusinessOperation<>)
                || !string.IsNullOrEmpty(businessEvent.Description))
            {
                return;
            }

            var sequences = node.GetFirstScopedValue<IDictionary<int, ISequenceNumberProjection>>(this.Keys);
            // A null sequence key is looked up as 0. No stored sequences, or no sequence for the
            // key, leaves the event unnumbered.
            if (sequences == null || !sequences.TryGetValue(this.SequenceOf(businessEvent) ?? 0, out var sequence))
            {
                return;
            }

            var allocated = this.AllocatedNumbers(node, businessEvent) ?? new List<string>();
            // The loop repeats while the number is already allocated, so each taken number still
            // advances the sequence.
            do
            {
                // Zeros pad the number so that prefix and digits make eight characters. For
                // example, prefix "IV" with NextNumber 42 gives "IV000042"; a number longer than
                // that space is not cut.
                businessEvent.Description = sequence.Prefix + sequence.NextNumber.ToString().PadLeft(8 - sequence.Prefix.Length, '0');
                sequence.NextNumber++;
            }
            while (allocated.Contains(businessEvent.Description));
            if (this.advanced.Add(sequence))
            {
                // The update is added at the root rather than under the event, once per sequence.
                node.Root.AddChild(new UpdateBusinessOperation<ISequenceNumberProjection>(sequence, sequence));
            }
        }

        protected virtual ScopedValues[] Keys
        {
            get { return SequenceKeys; }
        }

        /// <summary>The ID numbers that saved events already have, which the sequence skips.</summary>
        protected virtual IList<string> AllocatedNumbers(Tree<IBusinessOperation> node, BusinessEvent businessEvent)
        {
            return node.GetFirstScopedValue<IEventSequenceNumberAllocationProjection>(ScopedValues.AllocatedSequenceNumbers,
                ScopedValues.AppliedSequenceNumbers)?.AllocatedNumbers;
        }

        /// <summary>The key of the event's sequence in the stored sequences: its type.</summary>
        protected virtual int? SequenceOf(BusinessEvent businessEvent)
        {
            return businessEvent.Type;
        }
    }
}

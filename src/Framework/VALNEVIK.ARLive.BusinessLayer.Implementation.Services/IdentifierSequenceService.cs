using System.Collections.Generic;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    public class IdentifierSequenceService
    {
        /// <summary>
        /// The ID number that the next event of the type gets. The sequence itself advances only when such an event is
        /// saved (SequenceNumberVisitor), so that looking does not use numbers up.
        /// </summary>
        public string IncrementAndReturnFormattedValue(Tree<IBusinessOperation> tree, IdentifierSequenceEventType type)
        {
            var sequence = tree.GetScopedValue<ScopedValues, IDictionary<int, ISequenceNumberProjection>>(ScopedValues.IdentifierSequenceNumbers)[(int)type];
            return sequence.Prefix + sequence.NextNumber.ToString().PadLeft(8 - sequence.Prefix.Length, '0');
        }
    }
}

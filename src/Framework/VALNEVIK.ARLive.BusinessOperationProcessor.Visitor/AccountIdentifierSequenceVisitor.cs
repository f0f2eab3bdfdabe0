using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.BusinessLayer.Entities;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>Numbers each new business event still without an ID number from the identifier sequence of its bank account (e.g. cheque numbers).</summary>
    public class AccountIdentifierSequenceVisitor : SequenceNumberVisitor
    {
        protected override ScopedValues[] Keys
        {
            get { return new[] { ScopedValues.AccountIdentifierSequenceNumbersProjections, ScopedValues.AccountSequenceNumbers }; }
        }

        protected override int? SequenceOf(BusinessEvent businessEvent)
        {
            return businessEvent.AccountId;
        }
    }
}

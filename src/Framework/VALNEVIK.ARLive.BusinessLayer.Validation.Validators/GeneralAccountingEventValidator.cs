using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>
    /// A general journal needs a date in an open financial year and at least two lines on existing detail accounts
    /// (and jobs) with amounts that are not negative, whose debits equal their credits.
    /// </summary>
    public class GeneralAccountingEventValidator : AggregateValidator<IGeneralAccountingEvent>
    {
        public override IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, IGeneralAccountingEvent aggregate)
        {
            var results = new List<IValidationResult>();
            ValidateDate(results, context, aggregate, aggregate.DateOccurred);
            if (aggregate.Lines.Count < 2)
            {
                results.Add(Result(ValidationCodes.GeneralJournalRequiresTwoLines, Severity.Error, aggregate, nameof(aggregate.Lines)));
            }

            ValidateLines(results, context, aggregate.Lines);
            if (aggregate.Lines.Where(l => l.IsCredit).Sum(l => l.Amount) != aggregate.Lines.Where(l => !l.IsCredit).Sum(l => l.Amount))
            {
                results.Add(Result(ValidationCodes.GeneralJournalOutOfBalance, Severity.Error, aggregate, nameof(aggregate.Lines)));
            }

            return results;
        }
    }
}

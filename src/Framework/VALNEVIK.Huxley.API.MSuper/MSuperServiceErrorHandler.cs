/*
 * Turns the portal's line errors for a batch into validation results and throws them together as
 * one HuxleyValidationException, or returns quietly when there are none.
 */
using System.Linq;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.Huxley.API.MSuper
{
    public class MSuperServiceErrorHandler
    {
        /// <summary>Throws the portal's errors on a batch's lines as a HuxleyValidationException, one result per line (its card id and the portal's message).</summary>
        public void ProcessSuperServiceLineErrors(SuperBatchValidationError response)
        {
            // A null response or a null LineErrors gives an empty list, so the method returns
            // without throwing.
            var results = (response?.LineErrors ?? new System.Collections.Generic.List<SuperBatchLineError>()).Select(lineError =>
            {
                var result = ARLiveDynamicType<IValidationResult>.NewInstance();
                result.Code = ValidationCodes.SuperPortalBatchLineError;
                result.Severity = Severity.Error;
                result.BusinessObject = lineError;
                // Ties the result to the line's CardId, the property the portal's message is
                // about.
                result.PropertyName = nameof(lineError.CardId);
                result.Parameters = new object[] { lineError.CardId, lineError.Message };
                return result;
            }).ToList();
            if (results.Count > 0)
            {
                // Reached only when some line error exists, so response is not null here.
                throw new HuxleyValidationException(results, "The super portal found errors in batch " + response.BatchId);
            }
        }
    }
}

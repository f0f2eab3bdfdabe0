/*
 * Carries the validation outcome of a pay run declaration: the list constructor drops entries
 * coded NoError and copies the rest into a list, while the parameterless constructor starts empty.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.ARLive.Services
{
    [System.Serializable]
    public class DeclareStpPayRunContainerResult : IDeclareStpPayRunContainerResult
    {
        public DeclareStpPayRunContainerResult()
        {
            ValidationResults = Enumerable.Empty<IValidationResult>();
        }

        public DeclareStpPayRunContainerResult(IEnumerable<IValidationResult> results)
        {
            ValidationResults = results.Where(x => x.Code != Huxley.API.ValidationCodes.NoError).ToList();
        }

        public IEnumerable<IValidationResult> ValidationResults { get; set; }
    }
}

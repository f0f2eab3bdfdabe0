/*
 * Maps a Single Touch Payroll payrun validation response into this service's response type,
 * copying the business, payrun and per-employee error groups. The main constructor reads the three
 * groups from origin.Data.Attributes and passes each through ConvertPayrunValidationErrorGroup,
 * which converts every contained error with ConvertPayrunValidationError; a null input at either
 * level comes out as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll.DataModel;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.ARLive.Services
{
    [Serializable]
    public class SingleTouchPayrollDataValidationResponse : ISingleTouchPayrollDataValidationResponse
    {
        /// <summary>
        /// origin, its Data and its Data.Attributes must all be non-null, because they are
        /// dereferenced without checks.
        /// </summary>
        public SingleTouchPayrollDataValidationResponse(StpPayrunDataValidationResponse origin)
        {
            // ValidationResults is always empty here, so callers find results only in the error
            // groups.
            ValidationResults = Enumerable.Empty<IValidationResult>();
            BusinessErrors = ConvertPayrunValidationErrorGroup(origin.Data.Attributes.BusinessErrors);
            PayrunErrors = ConvertPayrunValidationErrorGroup(origin.Data.Attributes.PayrunErrors);
            // A missing employee list becomes an empty list rather than null, unlike the two
            // single groups above, and a null entry inside the list maps to a null group.
            EmployeeErrors = origin.Data.Attributes.EmployeeErrors != null ? origin.Data.Attributes.EmployeeErrors.Select(o => ConvertPayrunValidationErrorGroup(o)).ToList() : new List<PayrunValidationErrorGroup>();
        }

        /// <summary>
        /// Leaves all three error properties null.
        /// </summary>
        public SingleTouchPayrollDataValidationResponse()
        {
            ValidationResults = Enumerable.Empty<IValidationResult>();
        }

        public IEnumerable<IValidationResult> ValidationResults { get; set; }
        public IPayrunValidationErrorGroup BusinessErrors { get; set; }
        public IPayrunValidationErrorGroup PayrunErrors { get; set; }
        public IEnumerable<IPayrunValidationErrorGroup> EmployeeErrors { get; set; }

        private PayrunValidationError ConvertPayrunValidationError(StpPayrunValidationError stpPayrunValidationError)
        {
            if (stpPayrunValidationError == null)
            {
                return null;
            }

            return new PayrunValidationError
            {
                ErrorCode = stpPayrunValidationError.ErrorCode,
                Text = stpPayrunValidationError.Text,
                Concept = stpPayrunValidationError.Concept
            };
        }

        private PayrunValidationErrorGroup ConvertPayrunValidationErrorGroup(StpPayrunValidationErrorGroup stpPayrunValidationErrorGroup)
        {
            if (stpPayrunValidationErrorGroup == null)
            {
                return null;
            }

            return new PayrunValidationErrorGroup
            {
                Id = stpPayrunValidationErrorGroup.Id,
                Name = stpPayrunValidationErrorGroup.Name,
                Errors = stpPayrunValidationErrorGroup.Errors?.Select(o => ConvertPayrunValidationError(o)).ToList()
            };
        }
    }

    public class PayrunValidationErrorGroup : IPayrunValidationErrorGroup
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public IEnumerable<IPayrunValidationError> Errors { get; set; }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessLayer.API.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll.DataModel;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.Utilities.Http;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll
{
    /// <summary>
    /// Asks the gateway what keeps the business from reporting through Single Touch Payroll. Each error is a result
    /// whose business object is its group (the business, the payroll categories or an employee), in the gateway's order.
    /// </summary>
    public class SingleTouchPayrollReadinessCheckService : ISingleTouchPayrollReadinessCheckService
    {
        public IEnumerable<IValidationResult> ExecuteReadinessCheck(HttpRequestSetting httpRequestSetting, StpReadinessCheckPayload payload)
        {
            var attributes = new Huxley.Utilities.RestClient.RestClient(httpRequestSetting.Url, httpRequestSetting.TimeoutSeconds)
                .Post<StpPayrunDataValidationResponse>(string.Empty, payload).Data.Attributes;
            return new[] { attributes.BusinessErrors, attributes.PayrunErrors }
                .Concat(attributes.EmployeeErrors ?? Enumerable.Empty<StpPayrunValidationErrorGroup>())
                .Where(group => group?.Errors != null)
                .SelectMany(group => group.Errors.Select(error => (IValidationResult)new ValidationResult
                {
                    Code = Enum.TryParse<ValidationCodes>("Stp" + error.ErrorCode, out var code) ? code : ValidationCodes.StpReadinessCheckFailed,
                    Severity = Severity.Error,
                    BusinessObject = group,
                    PropertyName = error.Concept,
                    Parameters = new object[] { group.Id, group.Name, error.Text }
                }))
                .ToList();
        }
    }
}

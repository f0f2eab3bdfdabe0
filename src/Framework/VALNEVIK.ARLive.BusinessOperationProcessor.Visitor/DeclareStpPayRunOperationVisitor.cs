/*
 * Sends a pay run declaration through the Single Touch Payroll service and turns a REST client
 * failure into a validation error on the operation.
 */
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.Huxley.Utilities.RestClient;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>Sends the declaration of a pay run; a refusal of the gateway becomes the operation's error.</summary>
    public class DeclareStpPayRunOperationVisitor : ApplyVisitor<IBusinessOperation>
    {
        public override void Visit(Tree<IBusinessOperation> node)
        {
            if (!(node.Item is DeclareStpPayRunBusinessOperation operation))
            {
                return;
            }

            try
            {
                // A new service instance is created on each visit and given the operation's URL,
                // token, timeout and declarer details.
                new SingleTouchPayrollService().DeclarePayRun(operation.DeclarationUrl, operation.AuthToken, operation.TimeoutSeconds, operation.DeclarerName, operation.UserRole);
            }
            catch (RestClientException ex)
            {
                // Only RestClientException is caught, and other exceptions propagate. The
                // assignment replaces any earlier results with a single error.
                operation.ValidationResults = new[]
                {
                    new ValidationResult
                    {
                        // The status code and message become the error's parameters, in that
                        // order.
                        Code = ValidationCodes.StpPayRunDeclarationFailed, Severity = Severity.Error, BusinessObject = operation, Parameters = new object[] { ex.StatusCode, ex.Message }
                    }
                };
            }
        }
    }
}

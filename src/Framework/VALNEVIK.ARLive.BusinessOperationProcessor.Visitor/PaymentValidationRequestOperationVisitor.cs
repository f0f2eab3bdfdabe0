/*
 * Posts each payment validation request's cloud data file, operation, source and items to the
 * validate path of the configured service. The answer is read into private types, and its status,
 * error message and reasons are added under the request as a result operation. The private types
 * exist only to receive that answer and to expose each reason through
 * IPaymentIdentificationReason.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.Huxley.Utilities.RestClient;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>
    /// Sends the items of each PaymentValidationRequestBusinessOperation to the payment-identification service
    /// (PaymentIdentificationServiceUrl setting) and adds its answer as a PaymentValidationResultBusinessOperation.
    /// </summary>
    public class PaymentValidationRequestOperationVisitor : ApplyVisitor<IBusinessOperation>
    {
        public override void Visit(Tree<IBusinessOperation> node)
        {
            if (node.Item is PaymentValidationRequestBusinessOperation operation)
            {
                var answer = new RestClient(operation.Configuration.PaymentIdentificationServiceUrl).Post<PaymentIdentificationAnswer>(
                    "/paymentidentification/validate", new { operation.CloudDataFileGuid, operation.Operation, operation.Source, operation.Items });
                // Reasons are cast to the interface and copied into a new list for the result
                // operation.
                node.AddChild(new PaymentValidationResultBusinessOperation(answer.Status, answer.ErrorMessage,
                    answer.Reasons.Cast<IPaymentIdentificationReason>().ToList()));
            }
        }

        private class PaymentIdentificationAnswer
        {
            /// <summary>
            /// Lets the status be read from its name rather than its numeric value.
            /// </summary>
            [JsonConverter(typeof(JsonStringEnumConverter))]
            public PaymentIdentificationStatus Status { get; set; }

            public string ErrorMessage { get; set; }

            public List<PaymentIdentificationReason> Reasons { get; set; }
        }

        private class PaymentIdentificationReason : IPaymentIdentificationReason
        {
            public string ResourceId { get; set; }

            public string Reason { get; set; }
        }
    }
}

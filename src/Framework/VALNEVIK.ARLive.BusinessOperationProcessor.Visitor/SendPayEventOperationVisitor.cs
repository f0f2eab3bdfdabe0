/*
 * Handles send-pay-event operations that carry a PayEventUrl. It builds the pay run payload, adds
 * qualifying earnings with per-employee suppression, and sends the payload through the payroll
 * service. Nothing is added to the tree, and no event is stamped as sent.
 */
using System.Linq;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll.Mapper;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>Sends the pay event of a pay run, with its qualifying earnings, to the gateway's pay event URL.</summary>
    public class SendPayEventOperationVisitor : ApplyVisitor<IBusinessOperation>
    {
        public override void Visit(Tree<IBusinessOperation> node)
        {
            if (!(node.Item is SendPayEventBusinessOperation operation) || operation.PayEventUrl == null)
            {
                return;
            }

            var builder = new PayRunPayloadBuilder(new StpPayloadMapper());
            var payload = builder.BuildPayRunPayload(operation);
            // Each employee in the suppression map gets an entry whose eligible YTD amount comes
            // from the other map, or null if the employee has none there. For example, employee 7
            // with suppression true and no YTD entry gives SuppressCurrentPay true and
            // EligibleYtdAmount null. Employees found only in the YTD map get no entry.
            builder.AddQualifyingEarnings(payload, operation.PayrollCategories, operation.IsSuperContributionsCapEnabled,
                operation.SuppressQualifyingEarningsByEmployeeId.ToDictionary(s => s.Key, s => new QualifyingEarningsSuppression
                {
                    SuppressCurrentPay = s.Value,
                    EligibleYtdAmount = operation.EligibleQualifyingEarningsYtdByEmployeeId.TryGetValue(s.Key, out var amount) ? amount : (decimal?)null
                }));
            new SingleTouchPayrollService().SendPayEvent(operation.PayEventUrl, operation.AuthToken, operation.TimeoutSeconds, payload);
        }
    }
}

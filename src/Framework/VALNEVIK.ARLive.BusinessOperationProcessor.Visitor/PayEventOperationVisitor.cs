/*
 * Handles send-pay-event operations that carry an uploader URL; operations without it are skipped.
 * Events with no ProcessDate are grouped by pay run, and one payload is built and sent per pay
 * run. Then, for each sent event, a copy stamped with the current service time is added as a child
 * operation to be saved.
 */
using System.Linq;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll.Mapper;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.Huxley.API.Extensions;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>Uploads the pending pay events (never sent) pay run by pay run, and saves them as sent.</summary>
    public class PayEventOperationVisitor : ApplyVisitor<IBusinessOperation>
    {
        public override void Visit(Tree<IBusinessOperation> node)
        {
            if (!(node.Item is SendPayEventBusinessOperation operation) || operation.PayEventUploaderUrl == null)
            {
                return;
            }

            var builder = new PayRunPayloadBuilder(new StpPayloadMapper());
            // The business id comes from the execution context's licence; a missing data file GUID
            // becomes Guid.Empty.
            var businessId = node.GetExecutionContext().Licence.DataFileGuid.GetValueOrDefault();
            // Events that already have a ProcessDate are left out. For example, pending events A
            // and B of pay run 1 and C of pay run 2 give two sends.
            foreach (var payRun in operation.PayEvents.Where(e => e.ProcessDate == null).GroupBy(e => e.PayrunId).ToList())
            {
                var payload = builder.BuildPayRunPayload(operation, payRun.ToList());
                payload.BusinessId = businessId;
                // Children for this pay run are added only after the send returns, so an exception
                // here leaves that pay run's events unstamped.
                new SingleTouchPayrollService().SendPayEvent(operation.PayEventUploaderUrl, operation.AuthToken, operation.TimeoutSeconds, payload);
                foreach (var payEvent in payRun)
                {
                    // The stamped result of Copy, not the event in the operation, is what the
                    // child operation saves.
                    var sent = payEvent.Copy();
                    sent.ProcessDate = DateUtility.NowForServices();
                    node.AddChild(new EmployeePayEventBusinessOperation(sent));
                }
            }
        }
    }
}

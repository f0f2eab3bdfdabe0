using System.Linq;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>
    /// Tells whether a pay run pays an employee under 18 on the payment date: the superannuation guarantee is due for
    /// them only for a week in which they work more than 30 hours, so their amount needs checking.
    /// </summary>
    public class NeedCheckSGAmountForUnderEighteenEmployeeVisitor : ApplyVisitor<IBusinessOperation>
    {
        public bool NeedCheckSGAmountForUnderEighteenEmployee { get; private set; }

        public override void Visit(Tree<IBusinessOperation> node)
        {
            if (node.Item is NeedCheckSGAmountForUnderEighteenEmployeeOperation operation && operation.EmployeePayrollDetails != null)
            {
                this.NeedCheckSGAmountForUnderEighteenEmployee |= operation.EmployeePayrollDetails.Values
                    .Any(d => d.DateOfBirth.HasValue && d.DateOfBirth.Value.AddYears(18) > operation.PayRun.PaymentDate);
            }
        }
    }
}

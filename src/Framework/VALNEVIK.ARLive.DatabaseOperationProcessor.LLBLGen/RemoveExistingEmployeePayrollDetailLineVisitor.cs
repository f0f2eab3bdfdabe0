/*
 * Removes, from each node's direct children, new payroll detail line saves whose detail id and
 * payroll category already exist together in the company file.
 */
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.DatabaseOperations.LLBLGen;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.DatabaseOperationProcessor.LLBLGen
{
    /// <summary>Drops the new employee payroll detail lines whose payroll category the employee already has.</summary>
    public class RemoveExistingEmployeePayrollDetailLineVisitor : ApplyVisitor<IDatabaseCommandOperation>
    {
        private readonly IExecutionContext executionContext;

        public RemoveExistingEmployeePayrollDetailLineVisitor(IExecutionContext executionContext)
        {
            this.executionContext = executionContext;
        }

        public override void Visit(Tree<IDatabaseCommandOperation> node)
        {
            // Runs one query per new line child, and updates of existing lines are kept. ToList
            // collects the matches before removal so the children are not changed while being
            // enumerated.
            foreach (var child in node.Children.Where(c => c.Item is SaveEntityOperation<EmployeePayrollDetailLineEntity> save && save.Entity.IsNew
                && this.executionContext.Connection.Table<EmployeePayrollDetailLineEntity>()
                    .Any(l => l.EmployeePayrollDetailId == save.Entity.EmployeePayrollDetailId && l.PayrollCategoryId == save.Entity.PayrollCategoryId)).ToList())
            {
                node.RemoveChild(child);
            }
        }
    }
}

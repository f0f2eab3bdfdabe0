/*
 * Queues one insert of an employee payroll detail line for each distinct payroll category id,
 * linking those categories to the given detail.
 */
using System.Linq;
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    public class EmployeePayrollDetailsService
    {
        public Tree<IBusinessOperation> AddPayrollCategories(Tree<IBusinessOperation> tree, int employeePayrollDetailId, int[] payrollCategoryIds)
        {
            // Distinct means repeated ids give one line each: {4, 4, 7} queues two inserts. An
            // empty array queues none and the tree comes back unchanged.
            foreach (var payrollCategoryId in payrollCategoryIds.Distinct())
            {
                tree.AddChild(new InsertBusinessOperation<EmployeePayrollDetailLineEntity>(new EmployeePayrollDetailLineEntity
                {
                    EmployeePayrollDetailId = employeePayrollDetailId,
                    PayrollCategoryId = payrollCategoryId
                }));
            }

            return tree;
        }
    }
}

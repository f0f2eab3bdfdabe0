/*
 * Runs over a database operation tree and, for each new employee payment, groups the event's
 * direct line saves by payroll category. It adds one register save per category under the event
 * save. Each register is also appended to the optional shared list, so code holding that list sees
 * the new registers.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.DatabaseOperations.LLBLGen;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.DatabaseOperationProcessor.LLBLGen
{
    /// <summary>
    /// Adds to the payroll category registers of the current payroll year the amount and hours of each payroll
    /// category of each new employee pay (a superannuation category counted once, on the side of its first line), and
    /// to the registers already in the scope.
    /// </summary>
    public class InjectNewEmployeePayrollCategoryRegisterUpdateActivityVisitor : ApplyVisitor<IDatabaseCommandOperation>
    {
        private readonly IPayrollSettingsProjection payrollSettings;
        /// <summary>
        /// May be null; then the registers are only added to the tree.
        /// </summary>
        private readonly IList<IEmployeePayrollCategoryRegistersProjection> registers;

        public InjectNewEmployeePayrollCategoryRegisterUpdateActivityVisitor(IPayrollSettingsProjection payrollSettings,
            IList<IEmployeePayrollCategoryRegistersProjection> registers)
        {
            this.payrollSettings = payrollSettings;
            this.registers = registers;
        }

        public override void Visit(Tree<IDatabaseCommandOperation> node)
        {
            if (!(node.Item is SaveEntityOperation<BusinessEventEntity> save) || !save.Entity.IsNew
                || save.Entity.Type != (byte)BusinessEventType.EmployeePayment)
            {
                return;
            }

            // Only direct children of the event save count, and only lines that have a payroll
            // category.
            var lines = node.Children.Select(c => c.Item).OfType<SaveEntityOperation<BusinessEventLineEntity>>()
                .Select(l => l.Entity).Where(l => l.PayrollCategoryId.HasValue);
            foreach (var category in lines.GroupBy(l => l.PayrollCategoryId.Value).ToList())
            {
                // Keeps the lines on the same debit or credit side as the group's first line. For
                // example, a category with a debit line of 100 and a credit line of 100 records
                // 100, not 200 or 0.
                var side = category.Where(l => l.IsCredit == category.First().IsCredit).ToList();
                // A missing CardId becomes 0, and a line with no hours counts as 0 hours.
                var register = new EmployeePayrollCategoryRegisterEntity
                {
                    EmployeeId = save.Entity.CardId.GetValueOrDefault(),
                    PayrollCategoryId = category.Key,
                    DateOccurred = save.Entity.DateOccurred,
                    Amount = side.Sum(l => l.Amount),
                    Hours = side.Sum(l => l.Hours.GetValueOrDefault()),
                    PayrollYear = this.payrollSettings.CurrentYear
                };
                node.AddChild(new SaveEntityOperation<EmployeePayrollCategoryRegisterEntity>(register));
                this.registers?.Add(register);
            }
        }
    }
}

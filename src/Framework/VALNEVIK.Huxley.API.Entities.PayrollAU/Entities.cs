using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>An employee's pay in a pay run, line by payroll category, before it is recorded.</summary>
    public interface IEmployeePaymentTemplate
    {
        /// <summary>The employee's card.</summary>
        int EmployeeId { get; set; }

        int EmployeePayrollDetailId { get; set; }

        /// <summary>The bank account the pay is made from.</summary>
        int AccountId { get; set; }

        PaymentMethodEmployee PaymentMethod { get; set; }

        string Memo { get; set; }

        decimal GrossPay { get; set; }

        decimal NetPay { get; set; }

        /// <summary>The normal gross pay of a final pay (termination).</summary>
        decimal? FinalPayNormalGrossPay { get; set; }

        List<IEmployeePaymentTemplateFinancialLine> Lines { get; set; }
    }

    public interface IEmployeePaymentTemplateFinancialLine
    {
        int PayrollCategoryId { get; set; }

        decimal Amount { get; set; }

        /// <summary>The jobs the line's amount is shared between.</summary>
        List<IJobAllocation> JobAllocationList { get; set; }
    }

    /// <summary>A line of hours at a rate; its amount is the hours times the rate.</summary>
    public interface IEmployeePaymentTemplateHourlyLine : IEmployeePaymentTemplateFinancialLine
    {
        decimal Hours { get; set; }

        decimal Rate { get; set; }
    }

    public interface IJobAllocation
    {
        int JobId { get; set; }

        decimal Percent { get; set; }
    }
}

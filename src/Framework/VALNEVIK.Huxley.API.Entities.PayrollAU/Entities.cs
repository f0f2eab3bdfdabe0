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

    /// <summary>A record that an employee's pay of a pay run is to be reported to the STP gateway, and when it was.</summary>
    public interface IEmployeePayEvent
    {
        int Id { get; set; }

        System.Guid PayrunId { get; set; }

        string EventType { get; set; }

        System.DateTime CreationDate { get; set; }

        bool IsAdjustment { get; set; }

        /// <summary>When the pay event was sent to the gateway; null while it is pending.</summary>
        System.DateTime? ProcessDate { get; set; }

        string ProcessUser { get; set; }

        int EmployeePaymentEventId { get; set; }

        VALNEVIK.Huxley.Services.API.Events.ISAPIEmployeePaymentEvent EmployeePaymentEvent { get; set; }
    }

    public interface IPayrunValidationError
    {
        string ErrorCode { get; set; }

        string Text { get; set; }

        string Concept { get; set; }
    }

    /// <summary>The errors the STP gateway found in one part of a pay run: the business, the pay run or one employee.</summary>
    public interface IPayrunValidationErrorGroup
    {
        string Id { get; set; }

        string Name { get; set; }

        IEnumerable<IPayrunValidationError> Errors { get; set; }
    }

    public interface IEmployeePaymentStatus
    {
        StpPayRunStatus StpPayRunStatus { get; set; }
    }

    public interface IStpBusinessDetails
    {
        bool IsStpPreviousBmsIdReady { get; set; }
    }

    /// <summary>
    /// A payment of employees' superannuation liabilities (the super lines of recorded pays) from a bank account, or
    /// the reversal of a saved one (ReversalBusinessEventId).
    /// </summary>
    public interface IPaySuperannuationEvent : Huxley.API.Core.IDomainObject
    {
        int Id { get; set; }

        bool IsReversal { get; set; }

        int? ReversalBusinessEventId { get; set; }

        System.DateTime DateOccurred { get; set; }

        /// <summary>The bank account the liabilities are paid from.</summary>
        int AccountId { get; set; }

        /// <summary>The event's ID number; the identifier sequence gives it when empty.</summary>
        string EventId { get; set; }

        string Memo { get; set; }

        bool IsFinanciallyEditable { get; set; }

        List<IPaySuperannuationEventLine> Lines { get; set; }
    }

    public interface IPaySuperannuationEventLine
    {
        /// <summary>The pay's superannuation payable line that the line pays.</summary>
        int EmployeePaymentEventLineId { get; set; }
    }
}

using System;
using System.Collections.Generic;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll
{
    /// <summary>What every request to the Single Touch Payroll gateway tells of the business and its payroll categories.</summary>
    public class StpPayload
    {
        public class Address
        {
            public string Line1 { get; set; }

            public string Suburb { get; set; }

            public string State { get; set; }

            public string Postcode { get; set; }
        }

        public Guid BusinessId { get; set; }

        public bool IsOnlineProduct { get; set; }

        public string Version { get; set; }

        public string Region { get; set; }

        public bool IsStpPhase2 { get; set; }

        public EmployerDetails EmployerDetails { get; set; }

        public List<StpPayrollCategory> PayrollCategories { get; set; } = new List<StpPayrollCategory>();
    }

    public class EmployerDetails
    {
        public string Abn { get; set; }

        public string BusinessName { get; set; }

        public StpPayload.Address Address { get; set; }

        public string ContactName { get; set; }

        public string ContactPhone { get; set; }

        public string ContactEmail { get; set; }
    }

    public class StpPayrollCategory
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public string AtoReportingCategory { get; set; }
    }

    public class StpEmployee
    {
        public int EmployeeId { get; set; }

        public string Name { get; set; }

        public string TaxFileNumber { get; set; }

        public DateTime? DateOfBirth { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? TerminationDate { get; set; }
    }

    /// <summary>An employee's pay in a pay run: amounts by payroll category, of this pay and of the payroll year.</summary>
    public class StpPayee : StpEmployee
    {
        public Dictionary<int, decimal> Amounts { get; set; } = new Dictionary<int, decimal>();

        public Dictionary<int, decimal> YearToDate { get; set; } = new Dictionary<int, decimal>();

        public decimal? QualifyingEarnings { get; set; }

        public decimal? QualifyingEarningsYtd { get; set; }
    }

    public class PayRunPayload : StpPayload
    {
        public Guid PayrunId { get; set; }

        public DateTime PayOnDate { get; set; }

        public bool IsAdjustment { get; set; }

        public int UserId { get; set; }

        public string Username { get; set; }

        public bool IsSuperContributionsCapEnabled { get; set; }

        public List<StpPayee> Payees { get; set; } = new List<StpPayee>();
    }

    public class StpReadinessCheckPayload : StpPayload
    {
        public bool? IsTransitioningToPhase2 { get; set; }

        public List<StpEmployee> Employees { get; set; } = new List<StpEmployee>();
    }

    /// <summary>Which employees' qualifying earnings before the pay run must be read, and from when.</summary>
    public class HistoricalQualifyingEarningsCriteria
    {
        public bool ShouldQuery { get; set; }

        public IDictionary<int, DateTime> EighteenthBirthdayByEmployeeId { get; set; }

        public IEnumerable<int> PayrollCategoryIds { get; set; }

        public DateTime FromDate { get; set; }

        public DateTime ToDate { get; set; }
    }

    /// <summary>Whether an employee's qualifying earnings of this pay are left out, and the year-to-date amount that counts when only part of it does.</summary>
    public class QualifyingEarningsSuppression
    {
        public bool SuppressCurrentPay { get; set; }

        public decimal? EligibleYtdAmount { get; set; }
    }

    public interface IQualifyingEarningsSuppressionRule
    {
        /// <summary>From when the employee's qualifying earnings count; null when they always do.</summary>
        DateTime? EligibleFrom(Huxley.API.Projections.IEmployeePayrollDetailProjection employee);

        bool SuppressCurrentPay(Huxley.API.Projections.IEmployeePayrollDetailProjection employee, Huxley.Services.API.Events.ISAPIEmployeePaymentEvent payment, DateTime paymentDate);
    }
}

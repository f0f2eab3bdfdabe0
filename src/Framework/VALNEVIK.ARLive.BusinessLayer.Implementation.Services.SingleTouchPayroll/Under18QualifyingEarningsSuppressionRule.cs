using System;
using System.Linq;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Services.API.Events;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll
{
    /// <summary>An employee's earnings qualify from their 18th birthday; before it, only a pay of more than 30 hours a week does.</summary>
    public class Under18QualifyingEarningsSuppressionRule : IQualifyingEarningsSuppressionRule
    {
        private const decimal HoursPerWeek = 30;

        public DateTime? EligibleFrom(IEmployeePayrollDetailProjection employee)
        {
            return employee.DateOfBirth?.AddYears(18);
        }

        /// <summary>The hours of the pay's lines or, without any, the employee's usual hours in a pay period.</summary>
        public bool SuppressCurrentPay(IEmployeePayrollDetailProjection employee, ISAPIEmployeePaymentEvent payment, DateTime paymentDate)
        {
            if (!(this.EligibleFrom(employee) > paymentDate))
            {
                return false;
            }

            var hours = payment.Lines.Sum(l => l.Hours.GetValueOrDefault());
            var weeks = employee.PayFrequency == PayFrequency.Monthly ? 13m / 3 : employee.PayFrequency == PayFrequency.Fortnightly ? 2 : 1;
            return (hours == 0 ? employee.HoursInPayPeriod : hours) <= HoursPerWeek * weeks;
        }
    }
}

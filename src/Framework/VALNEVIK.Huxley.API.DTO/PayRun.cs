using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.Huxley.API.DTO
{
    public interface IPayRun
    {
        DateTime PaymentDate { get; set; }

        DateTime PayPeriodStart { get; set; }

        DateTime PayPeriodEnd { get; set; }

        PayFrequency PayFrequency { get; set; }
    }

    public interface IPayRunFilter
    {
        int? EmployeeId { get; set; }

        bool MultipleEmployees { get; set; }

        bool IsAutoSendingZeroPayRun { get; set; }
    }

    public interface IPayRunParameters
    {
        DateTime PaymentDate { get; set; }

        /// <summary>When not given, the pay period of the pay frequency that ends on the payment date.</summary>
        DateTime PayPeriodStart { get; set; }

        DateTime PayPeriodEnd { get; set; }

        /// <summary>When not given, the pay frequency of the last pay run.</summary>
        PayFrequency? PayFrequency { get; set; }

        IPayRunFilter Filter { get; set; }

        /// <summary>The employees (cards) the pay run pays.</summary>
        IList<int> EmployeeIds { get; set; }
    }

    public interface IPayRunReferenceDataContainer
    {
        IPayrollSettingsProjection PayrollSettings { get; set; }

        IDictionary<int, IEmployeePayrollDetailProjection> EmployeePayrollDetails { get; set; }

        IDictionary<int, ITaxTableProjection> TaxTables { get; set; }

        IDictionary<int, IPayrollCategoryProjection> PayrollCategories { get; set; }

        IList<IEmployeePayrollCategoryRegistersProjection> EmployeePayrollCategoryRegisters { get; set; }

        IUserPreferencesProjection UserPreferences { get; set; }

        IDictionary<int, IEmployeePayrollDetailsEntitlementAccrualProjection> EmployeePayrollDetailsEntitlementAccrual { get; set; }

        IDictionary<int, ILinkedPayrollCategoryMapProjection> LinkedPayrollCategoryMap { get; set; }

        StpPhaseStatus? StpPhaseStatus { get; set; }

        ILicenceProjection Licence { get; set; }

        bool IsSuperContributionsCapEnabled { get; set; }
    }

    /// <summary>A pay run in progress, parked to be finished later.</summary>
    public interface IPayRunDocument
    {
        IPayRunParameters PayRunParameters { get; set; }

        IPayRun PayRun { get; set; }

        List<IEmployeePaymentTemplate> EmployeePaymentTemplates { get; set; }

        List<IPayrollTimesheetSummaryProjection> UnprocessedTimesheetSelections { get; set; }

        IPayRunReferenceDataContainer ReferenceDataContainer { get; set; }

        /// <summary>What the pay run screen keeps of its own state.</summary>
        string PayRunUIOnlyData { get; set; }
    }

    public interface IPayRunStatus
    {
        int? SavedPayRunDocumentId { get; set; }
    }
}

using System;
using System.Collections.Generic;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.ARLive.API.Container.Services
{
    public interface IRecordJournalContainerResult : IContainerResult
    {
        IEnumerable<int> RecordJournalIds { get; set; }

        int UpdatedRecordJournalId { get; set; }
    }

    public interface IRecordJournalContainerService : IContainerService<IRecordJournalContainer, IRecordJournalContainerResult>
    {
    }

    public interface IStartPayRunContainer : IObjectContainer
    {
        IPayRunParameters PayRunParameters { get; set; }
    }

    public interface IStartPayRunContainerResult : IContainerResult
    {
        bool HasActivePayRun { get; set; }

        IPayRun PayRun { get; set; }

        IPayRunParameters PayRunParameters { get; set; }

        IPayRunReferenceDataContainer ReferenceDataContainer { get; set; }

        bool MigratingSuperannuationGuaranteeInPayrun { get; set; }
    }

    public interface IInitiatePayRunContainerResult : IContainerResult
    {
        PayrollSetupStatus PayrollSetupStatus { get; set; }

        List<IPayrollTimesheetSummaryProjection> PayrollTimesheetSummaries { get; set; }

        IPayrollSettingsProjection PayrollSettings { get; set; }

        IPayRunParameters PayRunParameters { get; set; }

        IPayRunParameters SavedPayRunDocumentParameters { get; set; }

        int? PayRunActiveInOldStack { get; set; }
    }

    public interface IPayRunTemplateReferenceDataContainer : IObjectContainer
    {
        IPayRunReferenceDataContainer ReferenceDataContainer { get; set; }

        IPayRun PayRun { get; set; }

        List<IPayrollTimesheetSummaryProjection> UnprocessedTimesheets { get; set; }
    }

    public interface IPayRunTemplateContainerResult : IContainerResult
    {
        IList<IEmployeePaymentTemplate> EmployeePaymentTemplates { get; set; }

        bool NeedCheckSGAmountForUnderEighteenEmployee { get; set; }
    }

    public interface IPayRunTemplateContainerService : IContainerService<IPayRunTemplateReferenceDataContainer, IPayRunTemplateContainerResult>
    {
    }

    public interface IPayRunContainer : IObjectContainer
    {
        IPayRunParameters PayRunParameters { get; set; }

        IPayRun PayRun { get; set; }

        List<IEmployeePaymentTemplate> EmployeePaymentTemplates { get; set; }

        List<IPayrollTimesheetSummaryProjection> UnprocessedTimesheetSelections { get; set; }

        IPayRunReferenceDataContainer ReferenceDataContainer { get; set; }

        string PayRunUIOnlyData { get; set; }
    }

    public interface IPayRunDocumentContainerResult : IContainerResult
    {
    }

    public interface IPayRunDocumentContainerService : IContainerService<IPayRunContainer, IPayRunDocumentContainerResult>
    {
    }

    public interface IExecutePayRunContainer : IObjectContainer
    {
        IPayRun PayRun { get; set; }

        List<IEmployeePaymentTemplate> EmployeePaymentTemplates { get; set; }

        Guid PayrunId { get; set; }

        bool IsAdjustment { get; set; }

        bool IsStpRegistered { get; set; }

        bool IsAutoSendingZeroPayRun { get; set; }

        PayFrequency PaymentFrequency { get; set; }

        bool MultipleEmployees { get; set; }
    }

    public interface IExecutePayRunContainerResult : IContainerResult
    {
        IEnumerable<IPayRunSummaryProjection> PayRunSummary { get; set; }
    }

    public interface IExecutePayRunContainerService : IContainerService<IExecutePayRunContainer, IExecutePayRunContainerResult>
    {
    }

    public interface IPayEmployeeTemplateContainer
    {
        IPayRun PayRun { get; set; }

        IEmployeePaymentTemplate EmployeePaymentTemplate { get; set; }
    }
}

/*
 * Prepares and runs the start of a pay run on a tree of business operations that share named
 * scoped values. InitializeNewBusinessOperationTree registers lazily loaded payroll, timesheet,
 * activity slip, pay run document and company property data on the tree.
 * BuildBusinessOperationTree records the payroll setup status and, only when it is Equalize, adds
 * the saved pay run document, the pay run parameters and optionally the timesheets.
 * ProcessBusinessOperationTree copies those scoped values back into the result. LoadTimesheets and
 * GetPayRunStatus are separate entry points that use their own tree or query.
 */
using System;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.ARLive.API;
using System.Collections.Generic;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.Huxley.API.Extensions;
using VALNEVIK.Huxley.API.Enums;
using System.Linq;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.BusinessLayer.Framework.Utilities;

namespace VALNEVIK.ARLive.Services
{
    public class InitiatePayRunContainerService : ContainerService
        <IStartPayRunContainer, IInitiatePayRunContainerResult>
    {
        /// <summary>
        /// These keys link BuildBusinessOperationTree, which writes the values, to
        /// ProcessBusinessOperationTree, which reads them. A mismatch on either side makes the read
        /// fall back to its default.
        /// </summary>
        public const string ScopeKeyPayrollSetupStatusData = "PayrollSetupStatusData";
        public const string ScopeKeyPayRunDocument = "PayRunDocument";
        public const string ScopeKeyPayRunParameters = "PayRunParameters";

        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(
            IExecutionContext executionContext,
            IStartPayRunContainer container)
        {
            // The base tree comes first; the payroll defaults are then layered onto it for the
            // requested payment date.
            var operationTree = base.InitializeNewBusinessOperationTree(executionContext, container);

            operationTree = operationTree.InitializeDefaultPayrollOperationTree(executionContext , container.PayRunParameters.PaymentDate);

            // Each value is wrapped in a Lazy, so its query runs only on first read and at most
            // once per tree. Values that are never read cost no query.
            operationTree.SetScopedValue(ScopedValues.PayrollYearEmployeePayrollDetails , 
                new Lazy<IDictionary<int, IEmployeePayrollDetailProjection>>(() =>
                    new EmployeePayrollDetailQueryRepository().GetAll(executionContext , container.PayRunParameters.PaymentDate)));

            // This value is derived from other scoped values on the same tree. It relies on the
            // closure capturing operationTree, so it sees whatever is in scope when it is first
            // read.
            operationTree.SetScopedValue(ScopedValues.EmployeePayrollDetails,
                    new Lazy<IDictionary<int, IEmployeePayrollDetailProjection>>(() =>
                    operationTree.GetEmployeePayrollDetails().ToDictionaryAsEmployeeId()));

            // Company preferences are read when the Lazy is evaluated, not when it is registered.
            // The week-start setting therefore comes from the tree's state at that moment.
            operationTree.SetScopedValue("PayrollTimesheet",
                new Lazy<List<ITimesheetEntryProjection>>
                    (() => new TimesheetEntryQueryRepository()
                               .GetPayrollTimesheets(executionContext, container.PayRunParameters.PayPeriodStart,
                               container.PayRunParameters.PayPeriodEnd , operationTree.GetCompanyPreferences().UseTimesheetsWeekStarts)));

            operationTree.SetScopedValue("PayrollActivitySlip",
                new Lazy<IList<IActivitySlipProjection>>
                    (() => new ActivitySlipQueryRepository().GetPayrollActivitySlips(executionContext, container.PayRunParameters.PayPeriodStart,
                    container.PayRunParameters.PayPeriodEnd, operationTree.GetCompanyPreferences().UseTimesheetsWeekStarts)));

            operationTree.SetScopedValue("PayRunDocumentProjection",
                new Lazy<IPayRunDocumentProjection>(() =>
                    new PayRunDocumentQueryRepository().GetAll(executionContext)));

            // Only the two named company properties are fetched, keyed by int in the returned
            // dictionary.
            operationTree.SetScopedValue("CompanyProperties",
                new Lazy<IDictionary<int, ICompanyPropertyProjection>>(() =>
                    new CompanyPropertyQueryRepository().GetCompanyPropertyByName(executionContext, new[] { "PayFreq", "MultipleEmployees" }))
             );

            return operationTree;
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree( Tree<IBusinessOperation> businessOperationTree,
            IStartPayRunContainer container)
        {
            var payRunService = new PayRunService();

            // The status is stored in scope so ProcessBusinessOperationTree can read it later. For
            // any status other than Equalize, nothing else is added and the tree is returned as it
            // stands.
            var payrollSetupStatus = payRunService.CheckPayrollLoaded(businessOperationTree);
            businessOperationTree.SetScopedValue(ScopeKeyPayrollSetupStatusData, payrollSetupStatus);

            if (payrollSetupStatus == PayrollSetupStatus.Equalize)
            {
                // Add saved pay run document operations
                businessOperationTree = new PayRunDocumentService()
                    .CheckForSavedPayRunDocument(businessOperationTree);

                //Check for Saved Pay run document
                var savedPayRunDocument = businessOperationTree
                    .Apply
                    (new FindBusinessOperationVisitor<PayRunDocumentOperation, IPayRunDocument>
                        (a => a.Instance),
                     visitor => visitor.Results)
                    .SingleOrDefault();
                // With no saved document the key stays undefined, and ProcessBusinessOperationTree
                // skips it through IsDefined.
                if (savedPayRunDocument != null)
                {
                    businessOperationTree.SetScopedValue(ScopeKeyPayRunDocument, savedPayRunDocument);
                }

                //Fetch Pay run Parameters and add it to scope Values
                var payRunParameters = payRunService.InitializePayRunParameters(businessOperationTree, container.PayRunParameters);
                businessOperationTree.SetScopedValue(ScopeKeyPayRunParameters, payRunParameters);

                // Timesheets load only when the preference is on and the filter selects either
                // multiple employees or a single EmployeeId. For example, UseTimesheets true with
                // no employee and MultipleEmployees false loads nothing.
                if (businessOperationTree.GetCompanyPreferences().UseTimesheets)
                {
                    if (payRunParameters.Filter.MultipleEmployees || payRunParameters.Filter.EmployeeId.HasValue)
                    {
                        payRunService.LoadTimesheets(businessOperationTree, payRunParameters);
                    }
                }
            }
            return businessOperationTree;
        }

        /// <summary>
        /// Containers are never rejected here.
        /// </summary>
        protected override bool ValidateContainer(IStartPayRunContainer container)
        {
            //no Validation needed
            return true;
        }

        /// <summary>
        /// An empty result is returned, so this step reports no validation findings.
        /// </summary>
        protected override IInitiatePayRunContainerResult ValidateBusinessOperations(IScopedDictionary context , IStartPayRunContainer container)
        {
            return new InitiatePayRunContainerResult();
        }

        public override IInitiatePayRunContainerResult ProcessBusinessOperationTree(IStartPayRunContainer container, IExecutionContext executionContext,
            Tree<IBusinessOperation> businessOperationTree)
        {
            var payrollSettings = businessOperationTree.GetPayrollSettings();

            // A tree without a stored status is treated as Equalize.
            var payrollSetupStatus = businessOperationTree.GetScopedValue(ScopeKeyPayrollSetupStatusData, true, PayrollSetupStatus.Equalize);

            // PayRunActiveInOldStack is null when no payroll settings were found, because of the
            // null-conditional access.
            var response = new InitiatePayRunContainerResult()
            {
                PayrollSettings = payrollSettings,
                PayRunActiveInOldStack = payrollSettings?.PayRunActiveOldStack,
                PayrollSetupStatus = payrollSetupStatus
            };

            // Each optional field is filled only if its key was put in scope, so absent data
            // leaves the field at its default rather than failing.
            if (payrollSetupStatus == PayrollSetupStatus.Equalize)
            {
                if (businessOperationTree.IsDefined(ScopeKeyPayRunParameters))
                {
                    response.PayRunParameters = businessOperationTree.GetScopedValue<string, IPayRunParameters>(ScopeKeyPayRunParameters , true, null);
                }
                if (businessOperationTree.IsDefined(ScopeKeyPayRunDocument))
                {
                    var savedPayRunDocument = businessOperationTree.GetScopedValue<string, IPayRunDocument>(ScopeKeyPayRunDocument, true, null);
                    if (savedPayRunDocument != null)
                    {
                        response.SavedPayRunDocumentParameters = (savedPayRunDocument).PayRunParameters;
                    }
                }

                if (businessOperationTree.IsDefined("PayrollTimesheetEntryData"))
                {
                    response.PayrollTimesheetSummaries = businessOperationTree.GetScopedValue<string, List<IPayrollTimesheetSummaryProjection>>
                        ("PayrollTimesheetEntryData" , true, null);
                }
            }
            return response;
        }

        /// <summary>
        /// Works without a tree and queries the saved document directly. SavedPayRunDocumentId is
        /// left unset when no document exists.
        /// </summary>
        public IPayRunStatus GetPayRunStatus(IExecutionContext executionContext)
        {
            var savedPayRunDocument = new PayRunDocumentQueryRepository().GetAll(executionContext);

            var response = ARLiveDynamicType<IPayRunStatus>.NewInstance();

            if (savedPayRunDocument != null)
            {
                response.SavedPayRunDocumentId = savedPayRunDocument.Id;
            }

            return response;
        }

        protected override IInitiatePayRunContainerResult MapBusinessEntityToResult(IStartPayRunContainer container , IScopedDictionary entity, IExecutionContext executionContext)
        {
            throw new System.NotSupportedException();
        }



        public IList<IPayrollTimesheetSummaryProjection> LoadTimesheets(
            IStartPayRunContainer container, IExecutionContext executionContext, bool ignoreWarnings)
        {
            // The transaction scope is created only when the context has a connection. The finally
            // block disposes it on both normal return and exception, and the null-conditional
            // covers the no-connection case.
            HuxleyTransactionScope transactionScope = null;
            try
            {
                if (executionContext.Connection != null)
                {
                    transactionScope = new HuxleyTransactionScope(executionContext.Connection);
                }

                // Only the initialization runs, not BuildBusinessOperationTree. The status check
                // and parameter setup are skipped, and the container's own PayRunParameters are
                // used as given.
                var businessOperationTree = InitializeNewBusinessOperationTree(executionContext, container);
                businessOperationTree =  new PayRunService().LoadTimesheets(businessOperationTree , container.PayRunParameters);

                // A missing key yields an empty list instead of null.
                return businessOperationTree.GetScopedValue
                    <string, List<IPayrollTimesheetSummaryProjection>>("PayrollTimesheetEntryData", false, new List<IPayrollTimesheetSummaryProjection>());
            }
            finally
            {
                transactionScope?.Dispose();
            }
        }
    }
}

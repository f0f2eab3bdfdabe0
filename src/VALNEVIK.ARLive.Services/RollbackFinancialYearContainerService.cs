/*
 * Sets up and runs the rollback from the current financial year to the previous one as a container
 * service. InitializeNewBusinessOperationTree stores the values the rollback operations need as
 * scoped values on the operation tree. Most of these values are Lazy wrappers, so their queries
 * run only when first read. BuildBusinessOperationTree then hands the prepared tree to
 * RollbackFinancialYearService, and RollbackFinancialYearValidator checks the built operations.
 * The mapped result carries no data. LoadContainer is a separate read path that reports the
 * current and previous financial year boundaries without building any rollback operations.
 */
namespace VALNEVIK.ARLive.Services
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using VALNEVIK.ARLive.API;
    using VALNEVIK.ARLive.API.Container.Services;
    using VALNEVIK.ARLive.API.Container.Services.Base;
    using VALNEVIK.ARLive.API.Database.EntityImplementationsADStd;
    using VALNEVIK.ARLive.API.DatabaseOperations;
    using VALNEVIK.ARLive.API.Enumerations;
    using VALNEVIK.ARLive.API.Events;
    using VALNEVIK.ARLive.API.Operations.BusinessOperations;
    using VALNEVIK.ARLive.API.Projections;
    using VALNEVIK.ARLive.API.Projections.Base;
    using VALNEVIK.ARLive.API.Sets;
    using VALNEVIK.ARLive.API.Utilities;
    using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.System;
    using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
    using VALNEVIK.ARLive.BusinessOperations;
    using VALNEVIK.ARLive.BusinessOperations.DatabaseOperations;
    using VALNEVIK.ARLive.BusinessOperations.DatabaseOperations.Base;
    using VALNEVIK.ARLive.BusinessOperations.ExternalOperations;
    using VALNEVIK.ARLive.BusinessOperations.ExternalOperations.Interface;
    using VALNEVIK.ARLive.BusinessOperations.ExternalOperations.LabelPrinter;
    using VALNEVIK.ARLive.BusinessOperations.ExternalOperations.SendEmail;
    using VALNEVIK.ARLive.DatabaseOperations.LLBLGen;
    using VALNEVIK.ARLive.Dynamic;
    using VALNEVIK.ARLive.PayrollEngine;
    using VALNEVIK.ARLive.QueryRepository.DatabaseOperationFilters;
    using VALNEVIK.ARLive.QueryRepository.DatabaseOperationFilters.LLBLGen;
    using VALNEVIK.ARLive.QueryRepository.DatabaseOperations;
    using VALNEVIK.ARLive.QueryRepository.DatabaseOperations.LLBLGen;
    using VALNEVIK.ARLive.QueryRepository.Repositories;
    using VALNEVIK.ARLive.QueryRepository.Utilities;
    using VALNEVIK.Huxley.ApplicationServices.Container.API;
    using VALNEVIK.Huxley.API;
    using VALNEVIK.Huxley.API.Core.Configuration;
    using VALNEVIK.Huxley.API.Core.Utilities;
    using VALNEVIK.Huxley.API.Core.Validation;
    using VALNEVIK.Huxley.API.Database.EntityImplementationsADStd;
    using VALNEVIK.Huxley.API.Operations;
    using VALNEVIK.Huxley.API.Operations.BusinessOperations;
    using VALNEVIK.Huxley.API.Projections;
    using VALNEVIK.Huxley.Domain.API;
    using VALNEVIK.Huxley.Services.API;
    using VALNEVIK.Huxley.Services.API.Events;
    using VALNEVIK.Huxley.Services.API.IAPI;
    using VALNEVIK.Huxley.Services.API.Sets;
    using VALNEVIK.Huxley.Services.API.Utilities;
    using VALNEVIK.Huxley.Utilities.API;
    using VALNEVIK.Huxley.Utilities.Core;
    using VALNEVIK.Trinity.SDK;
    using SD.LLBLGen.Pro.ORMSupportClasses;

    #endregion Using Directives

    public class RollbackFinancialYearContainerService
        : ContainerService<IRollbackFinancialYearContainer, IRollbackFinancialYearContainerResult>,
          IRollbackFinancialYearContainerService,
          IContainerService<IRollbackFinancialYearContainer, IRollbackFinancialYearContainerResult>
    {
        #region Override Methods
        
        /// <summary>
        /// This must run before BuildBusinessOperationTree, because the rollback reads these scoped
        /// values from the tree. The Lazy closures capture executionContext and the dates computed
        /// here, so the deferred queries later use this same context and date range.
        /// </summary>
        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext, IRollbackFinancialYearContainer container)
        {
            Tree<IBusinessOperation> businessOperationTree = base.InitializeNewBusinessOperationTree(executionContext, container);

            // Read from the tree that the base initialization prepared. Both date calculations
            // below depend on its StartOfFinancialYear.
            IAccountingPropertiesProjection accountingProperties = businessOperationTree.GetAccountingProperties();
            // Wrapped in Lazy so the new-financial-year adjustment events are queried only if an
            // operation actually asks for them.
            businessOperationTree.SetScopedValue(ScopedValues.StartNewFinancialYearGeneralAccountingEvents,
                                                 new Lazy<IEnumerable<ISAPIGeneralAccountingEvent>>(() =>
                                                                                                        {
                                                                                                            GeneralAccountingEventQueryRepository
                                                                                                                generalAccountingEventQueryRepository =
                                                                                                                    new
                                                                                                                        GeneralAccountingEventQueryRepository();
                                                                                                            return
                                                                                                                generalAccountingEventQueryRepository
                                                                                                                    .GetStartNewFinancialYearAdjustmentEvents
                                                                                                                    (executionContext);
                                                                                                        }));
            // Unlike the Lazy values, this query runs immediately, on every initialization,
            // including the one LoadContainer triggers.
            businessOperationTree.SetScopedValue(ScopedValues.GLFinancialYearRollbackDate,
                                                 new GeneralAccountingEventQueryRepository().GetStartOfPreviousFinancialYearDate(executionContext));
            // Start of the range for the profit and loss summary below. How it is derived is left
            // to RollbackFinancialYearService.
            var previousFinancialYearStartDate = RollbackFinancialYearService.GetFirstDayOfPreviousFinancialYear(businessOperationTree, accountingProperties);
            
            // The previous financial year ends the day before the current financial year starts.
            var previousFinancialYearEndDate = accountingProperties.StartOfFinancialYear.AddDays(-1);

            // Profit and loss register summaries for the whole previous year, keyed by an int. The
            // query is deferred until the value is first read, but the date range is fixed at this
            // point.
            businessOperationTree.SetScopedValue(ScopedValues.ExistingAccountRegisters, new Lazy<IDictionary<int, IAccountRegisterSummaryProjection>>(() =>
            {
                var queryRepository = new AccountRegisterQueryRepository();
                return queryRepository.GetPnLSummaryByDateRange(executionContext
                    , previousFinancialYearStartDate
                    , previousFinancialYearEndDate);
            }));

            // Identifier sequence numbers keyed by an int, loaded lazily on first use.
            businessOperationTree.SetScopedValue(ScopedValues.IdentifierSequenceNumbers,
                                                 new Lazy<IDictionary<int, ISequenceNumberProjection>>(
                                                     () =>
                                                     new SequenceNumberQueryRepository().GetIdentifierSequenceNumbers(executionContext)));

            return businessOperationTree;
        }
        #endregion

        #region Abstract Method Implementation

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree,
                                                                               IRollbackFinancialYearContainer container)
        {
            // The service returns the tree to use, so the returned reference replaces the one
            // passed in.
            businessOperationTree = new RollbackFinancialYearService().RollbackFinancialYear(businessOperationTree);
            return businessOperationTree;
        }

        protected override bool ValidateContainer(IRollbackFinancialYearContainer container)
        {
            // The container itself is never rejected. Checking is left to
            // RollbackFinancialYearValidator in ValidateBusinessOperations.
            return true;
        }

        protected override IRollbackFinancialYearContainerResult ValidateBusinessOperations(IScopedDictionary context,
                                                                                            IRollbackFinancialYearContainer container)
        {
            var validationResults = new RollbackFinancialYearValidator().Validate(context, container);
            IRollbackFinancialYearContainerResult rollbackFinancialYearContainerResult =
                ARLiveDynamicType<IRollbackFinancialYearContainerResult>.NewInstance();
            // Only non-success results are kept, so an empty sequence means the rollback passed
            // validation. The Where is deferred and is evaluated again each time the sequence is
            // enumerated.
            rollbackFinancialYearContainerResult.ValidationResults = validationResults.Where(a => a.Code != ValidationResultCode.Success);
            return rollbackFinancialYearContainerResult;
        }

        protected override IRollbackFinancialYearContainerResult MapBusinessEntityToResult(IRollbackFinancialYearContainer container, IScopedDictionary entity, IExecutionContext executionContext)
        {
            IRollbackFinancialYearContainerResult rollbackFinancialYearContainerResult =
                ARLiveDynamicType<IRollbackFinancialYearContainerResult>.NewInstance();
            // No data is mapped back. Callers get an empty result whose ValidationResults is
            // non-null and empty.
            rollbackFinancialYearContainerResult.ValidationResults = Enumerable.Empty<IValidationResult>();

            return rollbackFinancialYearContainerResult;
        }
        #endregion

        /// <summary>
        /// Reports the current and previous financial year boundaries. The empty container only
        /// serves to initialize a tree for GetFirstDayOfPreviousFinancialYear.
        /// BuildBusinessOperationTree is not called here, so no rollback operations are created.
        /// </summary>
        public IRollbackFinancialYearContainerResult LoadContainer(IExecutionContext executionContext)
        {
            IRollbackFinancialYearContainer container = ARLiveDynamicType<IRollbackFinancialYearContainer>.NewInstance();
            Tree<IBusinessOperation> businessOperationTree = this.InitializeNewBusinessOperationTree(executionContext, container);

            // Accounting properties are queried again here rather than taken from the tree, and
            // this copy drives the dates reported below.
            IAccountingPropertiesProjection accountingProperties = new AccountingPropertiesQueryRepository().GetFirstOrDefault(executionContext);
            // The end is twelve months on from the start, less one day; for example, a year
            // starting 1 April ends on 31 March of the next year.
            var currentFinancialYearEndDate = accountingProperties.StartOfFinancialYear.AddMonths(12).AddDays(-1);
            var previousFinancialYearStartDate = RollbackFinancialYearService.GetFirstDayOfPreviousFinancialYear(businessOperationTree, accountingProperties);
            // This end is derived forward from the previous start, whereas
            // InitializeNewBusinessOperationTree takes the day before the current start. The two
            // agree when the previous start is exactly twelve months before the current one.
            var previousFinancialYearEndDate = previousFinancialYearStartDate.AddMonths(12).AddDays(-1);
            IRollbackFinancialYearContainerResult result = ARLiveDynamicType<IRollbackFinancialYearContainerResult>.NewInstance();

            result.CurrentYear = new FinancialYearInfo
                                     {
                                         Start = accountingProperties.StartOfFinancialYear,
                                         End = currentFinancialYearEndDate
                                     };

            result.PreviousYear = new FinancialYearInfo
                                     {
                                         Start = previousFinancialYearStartDate,
                                         End = previousFinancialYearEndDate
                                     };

            return result;
        }
    }
}

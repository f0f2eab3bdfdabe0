/*
 * Prepares and runs the operation tree that starts a new financial year.
 * InitializeNewBusinessOperationTree first requires a current earnings account to be configured.
 * It then registers four lazily loaded scoped values: the profit and loss register summary for the
 * year being closed, finished goods and assembly inventory pools, identifier sequence numbers and
 * the current profit split. BuildBusinessOperationTree hands the tree to
 * StartNewFinancialYearService together with the container's LastMonth. Validation keeps only
 * failing results, and the mapped result always carries an empty validation list.
 */
using System;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.System;
using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.Services
{
    public class StartNewFinancialYearContainerService : ContainerService<IStartNewFinancialYearContainer, IStartNewFinancialYearContainerResult>, IStartNewFinancialYearContainerService
    {
        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext, IStartNewFinancialYearContainer container)
        {
            Tree<IBusinessOperation> businessOperationTree = base.InitializeNewBusinessOperationTree(executionContext, container);
            var accountingProperties = businessOperationTree.GetAccountingProperties();
            // .Date drops any time of day, so the summary range starts at midnight of the current
            // financial year's first day.
            var currentFinancialYearStartDate = accountingProperties.StartOfFinancialYear.Date;
            var defaultAccountSettings = businessOperationTree.GetDefaultAccountSettings();
            // A missing key here and, below, an entry that is null or has no AccountId raise the
            // same RecordNotFound error. The tree is therefore never returned without a current
            // earnings account id.
            if(!defaultAccountSettings.ContainsKey(DefaultAccountSettingType.CurrentEarningsAccountId))
            {
                throw new HuxleyDataException(ExceptionCodes.RecordNotFound, "Current Earnings account id not found");
            }

            var currentEarningsSetting = defaultAccountSettings[DefaultAccountSettingType.CurrentEarningsAccountId];
            if (currentEarningsSetting == null || !currentEarningsSetting.AccountId.HasValue)
            {
                throw new HuxleyDataException(ExceptionCodes.RecordNotFound, "Current Earnings account id not found");
            }

            // Each Lazy defers its query until the scoped value is first read, so a value that is
            // never read is never queried. The lambdas capture executionContext and container for
            // that later call.
            businessOperationTree.SetScopedValue(ScopedValues.AccountRegisterSummaryScopeValue, new Lazy<System.Collections.Generic.IDictionary<int, Huxley.API.Projections.IAccountRegisterSummaryProjection>>(() =>
            {
                // The range ends the day before the new year's first day, which is the last day of
                // the year being closed. If NewFirstDayFinancialYear returns the first of a month,
                // dateTo is the last day of the previous month.
                var dateTo = StartNewFinancialYearService.NewFirstDayFinancialYear(accountingProperties, container.LastMonth).AddDays(-1);
                return new AccountRegisterQueryRepository().GetPnLSummaryByDateRange(executionContext, currentFinancialYearStartDate, dateTo);
            }));
            businessOperationTree.SetScopedValue(ScopedValues.InventoryPoolScopedValue, new Lazy<System.Collections.Generic.IDictionary<int, Huxley.API.Projections.IInventoryPoolProjection>>(() =>
            {
                // Only FinishedGoods and Assembly pools are loaded, keyed by int.
                return new InventoryPoolQueryRepository().GetPoolsByType(executionContext, InventoryPoolType.FinishedGoods, InventoryPoolType.Assembly);
            }));
            businessOperationTree.SetScopedValue(ScopedValues.SequenceNumberByRegisterIdScopedValue, new Lazy<System.Collections.Generic.IDictionary<int, Huxley.API.Projections.ISequenceNumberProjection>>(() =>
            {
                return new SequenceNumberQueryRepository().GetIdentifierSequenceNumbers(executionContext);
            }));
            businessOperationTree.SetScopedValue(ScopedValues.ProfitSplitScopedValue, new Lazy<Huxley.API.Entities.ProfitSplit.IProfitSplit>(() =>
            {
                var repo = new ProfitSplitQueryRepository();
                return repo.GetCurrentProfitSplit(executionContext);
            }));
            return businessOperationTree;
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, IStartNewFinancialYearContainer container)
        {

            var service = new StartNewFinancialYearService();
            // The tree the service returns, not the one passed in, is what this method hands back.
            businessOperationTree = service.StartNewFinancialYear(businessOperationTree, container.LastMonth);
            return businessOperationTree;
        }

        protected override bool ValidateContainer(IStartNewFinancialYearContainer container)
        {
            // Accepts every container without inspecting it, so checks on its content happen only
            // in ValidateBusinessOperations.
            return true;
        }

        /// <summary>
        /// Performs the local validate entity.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="container">The container.</param>
        protected override IStartNewFinancialYearContainerResult ValidateBusinessOperations(IScopedDictionary context, IStartNewFinancialYearContainer container)
        {
            var validator = new StartNewFinancialYearValidator();
            var results = validator.Validate(context, container);
            var result = ARLiveDynamicType<IStartNewFinancialYearContainerResult>.NewInstance();
            // Keeps only results whose code is not Valid. Where is deferred, so the filter runs
            // each time ValidationResults is enumerated.
            result.ValidationResults = results.Where(a => a.Code != ValidationCodes.Valid);
            return result;
        }

        protected override IStartNewFinancialYearContainerResult MapBusinessEntityToResult(IStartNewFinancialYearContainer container, IScopedDictionary entity, IExecutionContext executionContext)
        {
            var result = ARLiveDynamicType<IStartNewFinancialYearContainerResult>.NewInstance();
            // Nothing from the saved entity is mapped; a completed run yields an empty, non-null
            // validation list.
            result.ValidationResults = Enumerable.Empty<Huxley.API.Core.Validation.IValidationResult>();
            return result;
        }
    }
}

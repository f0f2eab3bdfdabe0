/*
 * Seeds an operation tree's scoped dictionary with the execution context and with projections from
 * query repositories. Each projection is wrapped in a Lazy, so its repository runs only when that
 * value is first read, and the result is cached after that. One initializer covers general
 * accounting data. A second covers payroll data; it loads payroll settings eagerly because a later
 * lazy loader needs its category ids. The remaining helpers read a feature toggle for the super
 * contributions cap and run a list of visitors over a tree, in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Entities;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.FeatureToggle;
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.ARLive.BusinessOperations.Operations.Query;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.Dynamic.Schemas;
using VALNEVIK.ARLive.PayrollEngine;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain;
using VALNEVIK.Huxley.IAPI.OperationProcessor.Core;
using VALNEVIK.Huxley.IAPI.Projection;
using VALNEVIK.Huxley.IAPI.Utilities;
using VALNEVIK.Huxley.IAPI.Utilities.Extensions;
using VALNEVIK.Huxley.Services.API.Events;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.Huxley.Utilities.Extensions;
using VALNEVIK.Trinity.SDK;

namespace VALNEVIK.ARLive.Services
{
    public static class OperationTreeExtensions
    {
        /// <summary>
        /// Returns the same tree it was given, so calls can be chained. It must run before anything
        /// reads these keys, because the values only exist once they are set here.
        /// </summary>
        public static T InitializeDefaultOperationTree<T>(this T operationTree, IExecutionContext executionContext) where T : IScopedDictionary
        {
            // The context is stored as a plain value, not a Lazy, so readers get it directly.
            // Every lazy loader below captures this same context.
            operationTree.SetScopedValue(ScopedValues.ExecutionContext, executionContext);

            // Wrapping each repository call in a Lazy defers the query until first access. A tree
            // that never reads a key never queries for it, and repeated reads reuse one result.
            operationTree.SetScopedValue(ScopedValues.CompanyPreferencesProjection,
                new Lazy<ICompanyPreferencesProjection>(() =>
                    new CompanyPreferencesQueryRepository().GetAllCompanyPreferences(executionContext)));

            operationTree.SetScopedValue(ScopedValues.UserPreferencesProjection,
                new Lazy<IUserPreferencesProjection>(() =>
                    new UserPreferencesQueryRepository().GetCurrentUserPreferences(executionContext)));

            operationTree.SetScopedValue(ScopedValues.DefaultAccountSettingProjection,
                new Lazy<IDictionary<DefaultAccountSettingType, IDefaultAccountSettingProjection>>(
                    () => new DefaultAccountSettingQueryRepository().GetAllDefaultSettings(executionContext)));

            operationTree.SetScopedValue(ScopedValues.AccountingPropertiesProjection,
                new Lazy<IAccountingPropertiesProjection>(() =>
                    new AccountingPropertiesQueryRepository().GetFirstOrDefault(executionContext)));

            operationTree.SetScopedValue(ScopedValues.TaxCodeProjection,
                new Lazy<IDictionary<int, ITaxCodeProjection>>(() =>
                    new TaxCodeQueryRepository().GetAll(executionContext)));

            operationTree.SetScopedValue(ScopedValues.AccountProjection,
                new Lazy<IDictionary<int, IAccountProjection>>(
                    () => new AccountQueryRepository().GetAll(executionContext)));

            operationTree.SetScopedValue(ScopedValues.AccountBalanceProjection,
                new Lazy<IDictionary<int, IAccountBalanceProjection>>(
                    () => new AccountBalancesQueryRepository().GetAll(executionContext)));

            operationTree.SetScopedValue(ScopedValues.CategoryProjection,
                new Lazy<IDictionary<int, ICategoryProjection>>(() =>
                    new CategoryQueryRepository().GetAll(executionContext)));

            operationTree.SetScopedValue(ScopedValues.ShippingMethodProjection,
                new Lazy<IDictionary<int, IShippingMethodProjection>>(() =>
                    new ShippingMethodQueryRepository().GetAll(executionContext)));

            operationTree.SetScopedValue(ScopedValues.ReferralSourceProjection,
                new Lazy<IDictionary<int, IReferralSourceProjection>>(() =>
                    new ReferralSourceQueryRepository().GetAll(executionContext)));

            operationTree.SetScopedValue(ScopedValues.CompanySettingsProjection,
                new Lazy<ICompanySettingsProjection>(() =>
                    new CompanySettingsQueryRepository().GetCompanySettings(executionContext)));

            // This loader reads other scoped values when it is first evaluated, not while this
            // method runs. The sales and purchases journals, batch ids and adjustment ids
            // therefore only need to be set before this value's first read.
            operationTree.SetScopedValue(ScopedValues.PreSavedOrsaVerificationDataScopedValue, new Lazy<IEnumerable<IJournalTransaction>>(() =>
            {
                var salesEventIds = operationTree.GetScopedValue<ScopedValues, IEnumerable<ISAPIGeneralAccountingEvent>>(ScopedValues.SalesJournalsScopedValue)
                    .Select(a => a.Id);
                var purchasesEventIds = operationTree.GetScopedValue<ScopedValues, IEnumerable<ISAPIGeneralAccountingEvent>>(ScopedValues.PurchasesJournalsScopedValue)
                    .Select(a => a.Id);
                // Unlike the two journal reads above, these two reads pass false as the extra
                // argument, and their list results are null-checked before use.
                var batchIds = operationTree.GetScopedValue<ScopedValues, List<int>>(ScopedValues.BatchIdsScopedValue, false);
                var spendMoneyAdjustmentIds = operationTree.GetScopedValue<ScopedValues, List<int>>(ScopedValues.SpendMoneyAdjustmentIdsScopedValue, false);
                // Ids are gathered in a fixed order: sales, purchases, batches, then spend money
                // adjustments, with no deduplication. For example, sales [1,2], no purchases,
                // batches [5] and null adjustments give [1,2,5].
                var ids = new List<int>();
                if (salesEventIds != null && salesEventIds.Any())
                {
                    ids.AddRange(salesEventIds);
                }

                if (purchasesEventIds != null && purchasesEventIds.Any())
                {
                    ids.AddRange(purchasesEventIds);
                }

                if (batchIds != null && batchIds.Count > 0)
                {
                    foreach (var batchId in batchIds)
                    {
                        ids.Add(batchId);
                    }
                }

                if (spendMoneyAdjustmentIds != null && spendMoneyAdjustmentIds.Any())
                {
                    ids.AddRange(spendMoneyAdjustmentIds);
                }

                // When no ids were collected, the repository is not queried, and an empty list is
                // returned instead.
                if (ids.Count > 0)
                {
                    return new JournalTransactionQueryRepository().GetJournalTransactionByBusinessEventId(executionContext, ids);
                }
                return new List<IJournalTransaction>();
            }));

            operationTree.SetScopedValue(ScopedValues.RoleEntitlementScopedValue,
                new Lazy<IList<IRoleEntitlementProjection>>(() =>
                    new RoleEntitlementQueryRepository().GetCurrentLoginRoleEntitlement(executionContext)));
            
            return operationTree;
        }

        /// <summary>
        /// The payroll keys are set independently of the default initializer. payRunDate defaults
        /// to null and is passed unchanged to the register and accrual repositories.
        /// </summary>
        public static T InitializeDefaultPayrollOperationTree<T>(this T operationTree, IExecutionContext executionContext, DateTime? payRunDate = null) where T : IScopedDictionary
        {
            // Settings are loaded eagerly, on every call, because the payroll category loader
            // below needs its two default category ids. They are also stored as a plain value
            // rather than a Lazy.
            var payrollSettings = new PayrollSettingsQueryRepository().GetAll(executionContext);

            // Only cards of the Employee type are loaded into this projection.
            operationTree.SetScopedValue(ScopedValues.CardProjection, new Lazy<IDictionary<int, ICardProjection>>(() =>
                new CardQueryRepository().GetByCardType(executionContext, CardType.Employee)));

            operationTree.SetScopedValue(ScopedValues.PayrollSettingsProjection, payrollSettings);

            operationTree.SetScopedValue(ScopedValues.TaxTableProjection, new Lazy<IDictionary<int, ITaxTableProjection>>(() => 
                new TaxTableQueryRepository().GetAll(executionContext)));

            // The lambda captures the settings instance loaded above. A change to the stored
            // settings after this point does not affect which default ids are used.
            operationTree.SetScopedValue(ScopedValues.PayrollCategoryProjection,
                new Lazy<IDictionary<int, IPayrollCategoryProjection>>(() => new PayrollCategoryQueryRepository()
                    .GetAll(executionContext, payrollSettings.DefaultFederalWagesPayrollCategoryId, payrollSettings.DefaultFederalHoursPayrollCategoryId)));

            // payRunDate may be null here; the repository receives it as is.
            operationTree.SetScopedValue(ScopedValues.EmployeePayrollCategoryRegistersProjection,
                new Lazy<IList<IEmployeePayrollCategoryRegistersProjection>>(() => new EmployeePayrollCategoryRegistersQueryRepository().GetAll(executionContext, payRunDate)));

            operationTree.SetScopedValue(ScopedValues.CustomListValueProjection,
                new Lazy<IDictionary<int, ICustomListValueProjection>>(() => new CustomListValueQueryRepository().GetAll(executionContext)));

            operationTree.SetScopedValue(ScopedValues.EmployeeTagMappingProjection,
                new Lazy<IDictionary<int, IEmployeeTagMappingProjection>>(() => new EmployeeTagMappingQueryRepository().GetAll(executionContext)));

            operationTree.SetScopedValue(ScopedValues.EmploymentClassificationProjection,
                new Lazy<IDictionary<int, IEmploymentClassificationProjection>>(() =>
                    new EmploymentClassificationQueryRepository().GetAll(executionContext)));

            operationTree.SetScopedValue(ScopedValues.PayRunDocumentProjection,
                new Lazy<IPayRunDocumentProjection>(() => new PayRunDocumentQueryRepository().GetAll(executionContext)));
            
            // Like the registers projection, the accrual projection receives the same optional
            // payRunDate.
            operationTree.SetScopedValue(ScopedValues.EmployeePayrollDetailsEntitlementAccrualProjection,
                new Lazy<IDictionary<int, IEmployeePayrollDetailsEntitlementAccrualProjection>>(() => new EmployeePayrollDetailsEntitlementAccrualQueryRepository().GetAll(executionContext, payRunDate)));

            operationTree.SetScopedValue(ScopedValues.LinkedPayrollCategoryMapProjection,
                new Lazy<IDictionary<int, ILinkedPayrollCategoryMapProjection>>(() => new LinkedPayrollCategoryMapQueryRepository().GetAll(executionContext)));

            operationTree.SetScopedValue(ScopedValues.SequenceNumberProjection, new Lazy<IDictionary<int, ISequenceNumberProjection>>(() =>
                new SequenceNumberQueryRepository().GetIdentifierSequenceNumbers(executionContext)));

            return operationTree;
        }

        /// <summary>
        /// Returns true only when the feature exists, has an IsEnabled attribute, and that
        /// attribute's text parses as a boolean true. Every other case yields false.
        /// </summary>
        public static bool GetIsSuperContributionsCapEnabled(this IExecutionContext executionContext)
        {
            // Without a licence, the Guid.Empty string is used as the key, so the client factory
            // always receives a string.
            var dataFileGuidForGenericLaunchModel = executionContext.Licence?.DataFileGuid.ToString() ?? Guid.Empty.ToString();

            var toggleAttributes = FeatureFlagClientFactory.Instance.Create(dataFileGuidForGenericLaunchModel, executionContext.IsCloudCompanyFile).GetFeature("arl-payroll-super-contributions-cap");

            // A missing feature and a missing IsEnabled attribute are both treated as disabled.
            if (toggleAttributes == null || !toggleAttributes.TryGetValue("IsEnabled", out var enabledAttribute))
            {
                return false;
            }

            bool enabled = false;

            if (enabledAttribute != null)
            {
                // bool.TryParse accepts "true" or "false" in any letter case, with surrounding
                // whitespace. "True" gives true; "1" or "yes" fail and leave enabled false.
                bool.TryParse(enabledAttribute.ToString(), out enabled);
            }

            return enabled;
        }

        #region Public Methods

        /// <summary>
        /// Runs each visitor factory once, in list order. Each visitor receives the tree produced
        /// by the previous one, and the final tree is returned. A null list returns the input tree
        /// unchanged.
        /// </summary>
        public static Tree<T> ApplyVisitors<T>(this Tree<T> operationTree, IList<Func<IVisitor<T>>> visitors)
        {
            if (visitors == null)
            {
                return operationTree;
            }

            visitors.ForEach(visitor =>
            {
                // A factory is invoked here, so each call of this method gets fresh visitor
                // instances.
                var visitorInstance = visitor();
                // Apply visitors are tested first, then map visitors that keep the element type T.
                // A map visitor to a different type does not match, and it falls through to the
                // exception.
                if (visitorInstance is ApplyVisitor<T>)
                {
                    operationTree = operationTree.Apply((ApplyVisitor<T>)visitorInstance);
                }
                else if(visitorInstance is MapVisitor<T, T>)
                {
                    operationTree = operationTree.Map((MapVisitor<T, T>)visitorInstance);
                }
                else
                {
                    // An unsupported visitor stops the loop, and the exception propagates to the
                    // caller. Visitors later in the list never run, and no tree is returned.
                    throw new NotImplementedException(nameof(visitor));
                }
            });

            // The tree returned is the result of the last visitor applied, or the original tree
            // when the list is empty.
            return operationTree;
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
using VALNEVIK.ARLive.DatabaseOperationProcessor.LLBLGen;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Services.API.Entities;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.Services
{
    /// <summary>
    /// Container service for Account Delete.
    /// </summary> 
    public class AccountDeleteContainerService : AccountContainerService
    {
        #region - Abstract / Virtual Methods-

        /// <summary>
        /// Gets the validator used for the business operations.
        /// </summary>
        protected override AggregateValidator<IAccount> BusinessOperationsValidator => new AccountDeleteValidator();

        /// <summary>
        /// Anytime the service defines new database operation visitors for a container service, you must override this and 
        /// create a new list of database visitors and add them to the collection
        /// </summary>
        public override IList<Func<IVisitor<IDatabaseCommandOperation>>> DatabaseOperationTreeVisitors(IExecutionContext executionContext, IScopedDictionary scope, Tree<IDatabaseCommandOperation> databaseOperationTree)
        {
            var dbTreeVisitors = base.DatabaseOperationTreeVisitors(executionContext, scope, databaseOperationTree);
            // Appended after the inherited visitors, which stay in the list.
            dbTreeVisitors.Add(() => new BulkDeleteAggregateDatabaseOperationVisitor());
            return dbTreeVisitors;
        }

        /// <summary>
        /// Builds the business operation tree.
        /// </summary>
        /// <param name="businessOperationTree">The business operation tree.</param>
        /// <param name="container">The container.</param>
        /// <returns>The business operation tree.</returns>
        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, IAccountContainer container)
        {
            AccountService service = new AccountService();
            // Accounts already listed as invalid in ValidationResult are dropped before the delete
            // operations are built, so no delete is queued for them.
            RemoveInvalidAccounts(container.AccountList);
            service.DeleteItems(businessOperationTree, container.AccountList);
            return businessOperationTree;
        }

        #endregion - Abstract / Virtual Methods-

        #region - Container Service Interface Methods -

        /// <summary>
        /// Deletes the specified account.
        /// </summary>
        /// <param name="executionContext">The session context.</param>
        /// <param name="accountId">The account identifier.</param>
        /// <param name="ignoreWarning">if set to <c>true</c> [ignore warning].</param>
        /// <returns>The validation results.</returns>
        public IEnumerable<IValidationResult> Delete(IExecutionContext executionContext, Int32 accountId, Boolean ignoreWarning)
        {
            // A single delete always applies the header account register-values rule.
            return DeleteCore(executionContext, ignoreWarning, false, accountId);
        }

        /// <summary>
        /// Deletes the specified account id list.
        /// </summary>
        /// <param name="executionContext">The session context.</param>
        /// <param name="accountIds">The account id list.</param>
        /// <param name="ignoreWarning">if set to <c>true</c> [ignore warning].</param>
        /// <param name="ignoreHeaderAccountDeleteRegisterValuesRule">The ignore account delete register values rule value.</param>
        /// <returns>The validation results.</returns>
        public IEnumerable<IValidationResult> BulkDelete(IExecutionContext executionContext, Int32[] accountIds, Boolean ignoreWarning, Boolean ignoreHeaderAccountDeleteRegisterValuesRule)
        {
            return DeleteCore(executionContext, ignoreWarning, ignoreHeaderAccountDeleteRegisterValuesRule, accountIds);
        }

        #endregion - Container Service Interface Methods -

        #region - Delete Core -
        /// <summary>
        /// Deletes the specified accounts.
        /// </summary>
        /// <param name="executionContext">The session context.</param>
        /// <param name="ignoreWarning">if set to <c>true</c> [ignore warning].</param>
        /// <param name="ignoreHeaderAccountDeleteRegisterValuesRule">value which specifies whether validation rule regarding checking register value for header account should be checked.</param>
        /// <param name="accountIds">The account ids.</param>
        /// <returns>The validation results.</returns>
        private IEnumerable<IValidationResult> DeleteCore(IExecutionContext executionContext, Boolean ignoreWarning, Boolean ignoreHeaderAccountDeleteRegisterValuesRule, params Int32[] accountIds)
        {
            // The flag is set on the container before processing, so it holds for every account in
            // this call.
            var container = new AccountContainer
            {
                IgnoreHeaderAccountDeleteRegisterValuesRule = ignoreHeaderAccountDeleteRegisterValuesRule
            };

            PrepareAccounts(container, executionContext, accountIds);
            return ProcessContainer(container, executionContext, ignoreWarning).ValidationResults;
        }
        #endregion - Delete Core

        #region - Private Methods -
        /// <summary>
        /// Prepares the accounts.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="executionContext">ExecutionContext.</param>
        /// <param name="accountIds">The account ids.</param>
        private void PrepareAccounts(IAccountContainer container, IExecutionContext executionContext, params Int32[] accountIds)
        {
            // Ids with no matching account are simply absent from the dictionary.
            IDictionary<Int32, IAccountProjection> accountList = new AccountQueryRepository().GetByIds(executionContext, accountIds);
            // No id matched at all, which also covers an empty id array. The whole request fails
            // with one error carrying every requested id.
            if (accountList.Count <= 0)
            {
                throw new HuxleyValidationException(new StartPayRunContainerService.ValidationResult
                {
                    BusinessObject = accountIds,
                    Code = ValidationCodes.CannotFindSelectedId,
                    Severity = Severity.Error
                });
            }
            // Only some ids matched. For example, ids [3, 5, 9] with {3, 9} found add one error
            // for 5, and 3 and 9 still go ahead. Duplicate ids also make the counts differ; then
            // no id is missing and no error is added.
            if (accountList.Count != accountIds.Length)
            {
                var existList = accountList.Select(a => a.Key).ToArray();
                var validationResults =
                    accountIds.Where(a => !existList.Contains(a)).Select(
                        a =>
                        new StartPayRunContainerService.ValidationResult
                        {
                            BusinessObject = a,
                            Code = ValidationCodes.CannotFindSelectedId,
                            Severity = Severity.Error
                        }).ToList();

                // Concat keeps the results recorded earlier instead of replacing them.
                ValidationResult.ValidationResults =
                    ValidationResult.ValidationResults.Concat(validationResults);
            }

            // Mapped to ISAPIAccount, the type RemoveInvalidAccounts casts back to.
            var accounts = accountList.Select(a => a.Value).Select(a => AccountService.MapToISAPIAccount(a)).ToList<IAccount>();
            container.AccountList = accounts;
        }

        private void RemoveInvalidAccounts(List<IAccount> accounts)
        {
            foreach (var invalidAccount in ValidationResult.InvalidAccounts)
            {
                // The cast throws if an invalid account is not an ISAPIAccount. An account that is
                // not in the list is left alone, since Remove just returns false.
                accounts.Remove((ISAPIAccount)invalidAccount);
            }
        }
        #endregion - Private Methods -
    }
}

/*
 * Forms the base for container services that validate a list of accounts. The operation tree setup
 * stores a flag and a lazily loaded set of account ids in use into the scope. Validation runs
 * BusinessOperationsValidator on each account and records refused accounts and results in the
 * ValidationResult that the service instance holds. MapBusinessEntityToResult hands that same
 * object back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.Services
{
    /// <summary>
    /// Processes the accounts of a container one by one: BusinessOperationsValidator checks each, those it refuses
    /// are kept in ValidationResult.InvalidAccounts and the others go on. The container stops only when no account is
    /// left; the result then, or after the others are processed, is ValidationResult with every error.
    /// </summary>
    public abstract class AccountContainerService : ContainerService<IAccountContainer, IAccountContainerResult>
    {
        /// <summary>
        /// Supplied by subclasses and run once for each account in the list.
        /// </summary>
        protected abstract AggregateValidator<IAccount> BusinessOperationsValidator { get; }

        /// <summary>
        /// One object per service instance: InvalidAccounts and ValidationResults grow across every
        /// call on that instance and are not cleared in this class.
        /// </summary>
        protected AccountContainerResult ValidationResult { get; } = new AccountContainerResult();

        protected override bool ValidateContainer(IAccountContainer container)
        {
            // Only a null list is refused; an empty list passes and later validates nothing.
            if (container.AccountList == null)
            {
                throw new ArgumentException("You must provide the accounts to process", "container");
            }

            return true;
        }

        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext, IAccountContainer container)
        {
            var businessOperationTree = base.InitializeNewBusinessOperationTree(executionContext, container);
            businessOperationTree.SetScopedValue(ScopedValues.IgnoreHeaderAccountDeleteRegisterValuesRule, container.IgnoreHeaderAccountDeleteRegisterValuesRule);
            // Lazy, so the ids in use are queried only if a rule reads them; the closure keeps
            // executionContext for that later query.
            businessOperationTree.SetScopedValue(ScopedValues.AccountIdsInUse, new Lazy<ISet<int>>(() => new AccountQueryRepository().GetIdsInUse(executionContext)));
            return businessOperationTree;
        }

        protected override IAccountContainerResult ValidateBusinessOperations(IScopedDictionary context, IAccountContainer container)
        {
            var results = new List<IValidationResult>();
            foreach (var account in container.AccountList)
            {
                // ToList makes the results a list so they are enumerated only once, then reused
                // for the error check and for AddRange.
                var accountResults = this.BusinessOperationsValidator.ValidateAggregate(context, account).ToList();
                // Warnings and information never make an account invalid; only one Error result
                // does.
                if (accountResults.Any(r => r.Severity == Severity.Error))
                {
                    this.ValidationResult.InvalidAccounts.Add(account);
                }

                results.AddRange(accountResults);
            }

            // The new results are appended to those from earlier calls rather than replacing them.
            this.ValidationResult.ValidationResults = this.ValidationResult.ValidationResults.Concat(results).ToList();
            // The shared result is returned when every account is in InvalidAccounts, including
            // from earlier calls, or when the list is empty. Otherwise a new result with only this
            // call's non-error results is returned. For example, with accounts A and B where A has
            // an error, the new result holds the warnings of A and B, and A stays in the shared
            // InvalidAccounts.
            return container.AccountList.All(this.ValidationResult.InvalidAccounts.Contains)
                ? this.ValidationResult
                : new AccountContainerResult { ValidationResults = results.Where(r => r.Severity != Severity.Error).ToList() };
        }

        protected override IAccountContainerResult MapBusinessEntityToResult(IAccountContainer container, IScopedDictionary entity, IExecutionContext executionContext)
        {
            // The shared result is returned whatever container or entity is passed in.
            return this.ValidationResult;
        }

        public class AccountContainerResult : IAccountContainerResult
        {
            /// <summary>
            /// Starts empty rather than null, so the Concat on the first validation call has a
            /// sequence to append to.
            /// </summary>
            public IEnumerable<IValidationResult> ValidationResults { get; set; } = Enumerable.Empty<IValidationResult>();

            /// <summary>The accounts that the validator refused.</summary>
            public List<IAccount> InvalidAccounts { get; } = new List<IAccount>();
        }
    }
}

/*
 * Checks ValidationContainerService against a pay super event built with the SuperannuationTests
 * helpers after its pays are recorded. The tests cover whole-aggregate validation versus
 * validation of named properties, validation against reference data supplied by the caller, the
 * rule list reported for a type, and refusal of a container with no entity.
 */
using System;
using System.Linq;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using Xunit;

namespace VALNEVIK.ARLive.Services.Tests
{
    [Collection(FeatureFlagTests.FeatureFlagServiceUrl)]
    public class ValidationTests
    {
        // A pay super event from the cheque account (2) paying the superannuation the pays of the week to 4 December 2026
        // owe; account 1 is a header account.
        [Theory]
        [InlineData(true, null, 2, 0, null)]
        [InlineData(true, null, 1, 0, ValidationCodes.CannotUseHeaderAccount)]
        [InlineData(true, null, 2, 999, ValidationCodes.PaySuperLiabilityNotFound)]
        [InlineData(false, null, 1, 999, ValidationCodes.CannotUseHeaderAccount)]
        [InlineData(false, "DateOccurred", 1, 0, null)]
        public void ValidateContainer_ChecksAPaySuperEventWithItsValidator(bool aggregate, string propertyName, int accountId, int lineOffset, ValidationCodes? code)
        {
            // Rows: with ValidateAggregate both the header account and the missing liability are
            // reported. Without it, a header account with a bad line reports only
            // CannotUseHeaderAccount. Naming only DateOccurred reports nothing, even for account
            // 1.
            var context = RecordJournalTests.NewContext();
            SuperannuationTests.RecordPays(context);
            var container = ARLiveDynamicType<IValidationContainer>.NewInstance();
            var paySuper = SuperannuationTests.PaySuper(context, null, 2026, accountId).PaySuperannuationEvent;
            paySuper.Lines[0].EmployeePaymentEventLineId += lineOffset;
            (container.Entity, container.ValidateAggregate) = (paySuper, aggregate);
            if (propertyName != null)
            {
                // Limits validation to the named property.
                container.PropertyNames = new[] { propertyName };
            }

            var result = new ValidationContainerService().ValidateContainer(container, context);

            // SingleOrDefault throws on two or more results, so each row expects at most one code.
            Assert.Equal(code, result.ValidationResults.Select(r => (ValidationCodes?)r.Code).SingleOrDefault());
        }

        [Theory]
        [InlineData(2, null)]
        [InlineData(1, ValidationCodes.CannotUseHeaderAccount)]
        public void ValidateContainer_ChecksAPaySuperEventAgainstTheReferenceDataGiven(int accountId, ValidationCodes? code)
        {
            var context = RecordJournalTests.NewContext();
            SuperannuationTests.RecordPays(context);
            var container = ARLiveDynamicType<IValidationContainer>.NewInstance();
            container.Entity = SuperannuationTests.PaySuper(context, null, 2026, accountId).PaySuperannuationEvent;
            container.ValidateAggregate = true;
            // The reference data is loaded from the same repositories and handed to the validator
            // with the entity. Account 1 still trips the header-account rule.
            var referenceData = ARLiveDynamicType<IPaySuperValidationReferenceData>.NewInstance();
            referenceData.Accounts = new AccountQueryRepository().GetAll(context);
            referenceData.AccountingProperties = new AccountingPropertiesQueryRepository().GetFirstOrDefault(context);
            referenceData.Cards = new CardQueryRepository().GetByCardType(context, CardType.Employee);
            referenceData.PaySuperSummaries = new PaySuperSummaryQueryRepository().GetAll(context);
            referenceData.EmployeePayrollDetails = new EmployeePayrollDetailQueryRepository().GetAll(context);
            container.ReferenceData = referenceData;

            var result = new ValidationContainerService().ValidateContainer(container, context);

            Assert.Equal(code, result.ValidationResults.Select(r => (ValidationCodes?)r.Code).SingleOrDefault());
        }

        [Theory]
        [InlineData(typeof(IPaySuperannuationEvent), new[] { ValidationCodes.PropertyIsRequired, ValidationCodes.DateInClosedFinancialYear,
            ValidationCodes.AccountNotFound, ValidationCodes.CannotUseHeaderAccount, ValidationCodes.TransactionRequiresLines })]
        [InlineData(typeof(IPayRun), new ValidationCodes[0])]
        public void GetValidationRules_ListsTheRulesOfTheTypesValidator(Type type, ValidationCodes[] codes)
        {
            // The pay super event's validator lists five rules in a fixed order, while IPayRun
            // yields none.
            var container = ARLiveDynamicType<IValidationRulesContainer>.NewInstance();
            container.ValidationRulesForType = type;

            var rules = new ValidationContainerService().GetValidationRules(RecordJournalTests.NewContext(), container);

            Assert.Equal(codes, rules.Select(r => r.Code));
        }

        [Fact]
        public void ValidateContainer_RefusesAContainerWithoutAnEntity()
        {
            var container = ARLiveDynamicType<IValidationContainer>.NewInstance();

            // A fresh container has no Entity set, and ValidateContainer refuses it with an
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => new ValidationContainerService().ValidateContainer(container, RecordJournalTests.NewContext()));
        }
    }
}

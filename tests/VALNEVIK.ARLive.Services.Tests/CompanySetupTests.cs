/*
 * Tests the company-setup services: account delete, categories, default forms, identifier
 * sequences and profit splits, and starting and rolling back a financial year. ContextWithProfit
 * posts journals that leave 1000 of sales and 400 of rent, so the year-close tests expect a profit
 * of 600 closed into retained earnings. Split builds a split for financial year 2027;
 * ProfitSplitSaveContainerService saves it, and the year-start test then expects the closing
 * profit shared by its percentages. Each test runs services in order on one context and reads the
 * resulting rows through context.Connection.Table.
 */
using System;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using Xunit;

namespace VALNEVIK.ARLive.Services.Tests
{
    public class CompanySetupTests
    {
        // Sample company file: 2 cheque account (with its CHQ sequence), 8 retained earnings, 10 income header, 11 sales,
        // 13 rent, 20 and 21 partners' capital; the year 2027 runs from 1 July 2026.
        private const int ChequeAccount = 2;
        private const int RetainedEarnings = 8;
        private const int Sales = 11;
        private const int Rent = 13;

        /// <summary>
        /// Records two balanced journals. The cheque account takes 1000 on the non-credit side
        /// against Sales credited 1000, then Rent takes 400 on the non-credit side against the
        /// cheque account credited 400. That leaves income 1000 and expense 400, which is a profit
        /// of 600.
        /// </summary>
        private static ExecutionContext ContextWithProfit()
        {
            var context = RecordJournalTests.NewContext();
            new RecordJournalContainerService().ProcessContainer(new RecordJournalContainer
            {
                GeneralAccountingEventList = new[]
                {
                    RecordJournalTests.Journal(new DateTime(2026, 12, 1), (ChequeAccount, 1000m, false), (Sales, 1000m, true)),
                    RecordJournalTests.Journal(new DateTime(2026, 12, 2), (Rent, 400m, false), (ChequeAccount, 400m, true))
                }
            }, context, false);
            return context;
        }

        /// <summary>
        /// Allocations are added in argument order. The validation theory shows that a split must
        /// reach 100 percent in total and may use only equity accounts.
        /// </summary>
        private static ProfitSplitEntity Split(params (int AccountId, decimal Percentage)[] allocations)
        {
            var split = new ProfitSplitEntity { Name = "Partners", FinancialYear = 2027 };
            allocations.ToList().ForEach(a => split.ProfitSplitAllocations.Add(new ProfitSplitAllocationEntity { AccountId = a.AccountId, Percentage = a.Percentage }));
            return split;
        }

        private static ICategoryContainer Category(CategoryEntity category)
        {
            var container = ARLiveDynamicType<ICategoryContainer>.NewInstance();
            container.Category = category;
            return container;
        }

        /// <summary>
        /// Only LastMonth is set. The tests treat 6 and 12 as valid months and 13 as out of range.
        /// </summary>
        private static IStartNewFinancialYearContainer NewYear(int lastMonth)
        {
            var container = ARLiveDynamicType<IStartNewFinancialYearContainer>.NewInstance();
            container.LastMonth = lastMonth;
            return container;
        }

        [Fact]
        public void AccountDelete_DeletesTheAccountWithItsSequenceAndReportsUnknownIds()
        {
            var context = RecordJournalTests.NewContext();

            // Deleting the cheque account also removes its identifier sequence, as the asserts
            // below check.
            Assert.Empty(new AccountDeleteContainerService().Delete(context, ChequeAccount, false));
            // Asks BulkDelete to remove accounts 15 and 99. Account 15 goes, and account 99 is
            // reported as the only result, with the id itself as the result's BusinessObject. The
            // last argument is the flag that lets a header with register values be deleted.
            var results = new AccountDeleteContainerService().BulkDelete(context, new[] { 15, 99 }, false, false);

            Assert.Equal((ValidationCodes.CannotFindSelectedId, (object)99), results.Select(r => (r.Code, r.BusinessObject)).Single());
            Assert.DoesNotContain(context.Connection.Table<AccountEntity>(), a => a.RecordId == ChequeAccount || a.RecordId == 15);
            Assert.DoesNotContain(context.Connection.Table<IdentifierSequenceEntity>(), s => s.AccountId == ChequeAccount);
            // Delete of an unknown id throws, whereas BulkDelete returns the failure as a result.
            var exception = Assert.Throws<HuxleyValidationException>(() => new AccountDeleteContainerService().Delete(context, 99, false));
            Assert.Equal(ValidationCodes.CannotFindSelectedId, exception.ValidationResults.Single().Code);
        }

        /// <summary>
        /// Retained earnings and Sales are refused as in use; note that ContextWithProfit posts to
        /// Sales but not to retained earnings. Header 10 is refused while accounts under it hold
        /// values, unless the header rule is ignored, in which case nothing is reported and the
        /// account is deleted.
        /// </summary>
        [Theory]
        [InlineData(RetainedEarnings, false, ValidationCodes.AccountInUse)]
        [InlineData(Sales, false, ValidationCodes.AccountInUse)]
        [InlineData(10, false, ValidationCodes.HeaderAccountHasRegisterValues)]
        [InlineData(10, true, ValidationCodes.None)]
        public void AccountDelete_RefusesAnAccountInUseAndAHeaderOverRegisterValuesUnlessIgnored(int accountId, bool ignoreHeaderRule, ValidationCodes expected)
        {
            var context = ContextWithProfit();

            var results = new AccountDeleteContainerService().BulkDelete(context, new[] { accountId }, false, ignoreHeaderRule);

            // When no result comes back, SingleOrDefault yields the enum's default value, which is
            // what the None row expects.
            Assert.Equal(expected, results.Select(r => r.Code).SingleOrDefault());
            // The account must still exist exactly when a code was reported.
            Assert.Equal(expected != ValidationCodes.None, context.Connection.Table<AccountEntity>().Any(a => a.RecordId == accountId));
        }

        [Fact]
        public void AccountDelete_RefusesTheHeaderOverABankAccountThatMoneyWasReceivedInto()
        {
            var context = RecordJournalTests.NewContext();
            // Money received into the cheque account gives register values to the header above it,
            // and this test uses account 1 as that header.
            new ReceiveMoneyContainerService().ProcessContainer(BankingTests.ReceiveMoney(), context, false);

            // A single Delete has no ignore-header flag, so the header rule applies.
            var results = new AccountDeleteContainerService().Delete(context, 1, false);

            Assert.Equal(ValidationCodes.HeaderAccountHasRegisterValues, Assert.Single(results).Code);
            Assert.Contains(context.Connection.Table<AccountEntity>(), a => a.RecordId == 1);
        }

        [Fact]
        public void CategoryDetail_SavesNewAndEditedCategoriesAndRefusesADuplicateName()
        {
            var context = RecordJournalTests.NewContext();
            var service = new CategoryDetailContainerService();

            // The sample file already has category 1, so the new Retail category becomes record 2.
            // The next call renames category 1 to Wholesale.
            Assert.Empty(service.ProcessContainer(Category(new CategoryEntity { Name = "Retail" }), context, false).ValidationResults);
            Assert.Empty(service.ProcessContainer(Category(new CategoryEntity { RecordId = 1, IsNew = false, Name = "Wholesale" }), context, false).ValidationResults);
            // The name differs from the saved Retail only in letter case, yet it is refused as a
            // duplicate.
            var duplicate = service.ProcessContainer(Category(new CategoryEntity { Name = "retail" }), context, false);

            Assert.Equal(ValidationCodes.DuplicateCategoryName, duplicate.ValidationResults.Single().Code);
            Assert.Equal(new[] { (1, "Wholesale"), (2, "Retail") }, context.Connection.Table<CategoryEntity>().Select(c => (c.RecordId, c.Name)));
        }

        [Fact]
        public void CompanyDefaultForm_SetsAndReadsTheFormOfEachTypeAndRefusesASecondFormOfAType()
        {
            var context = RecordJournalTests.NewContext();
            var service = new CompanyDefaultFormContainerService();

            Assert.Empty(service.SetCompanyDefaultFormByFormType(context, CompanyDefaultFormType.ServiceInvoice, "Plain Invoice").ValidationResults);
            Assert.Empty(service.SetCompanyDefaultFormByFormType(context, CompanyDefaultFormType.Statement, "Statement").ValidationResults);
            // A second Statement form sent through ProcessContainer is refused because a form of
            // that type is already set.
            var second = service.ProcessContainer(new CompanyDefaultFormContainer { CompanyDefaultForm = new CompanyDefaultFormEntity { FormType = CompanyDefaultFormType.Statement, FormName = "Other" } }, context, false);

            Assert.Equal(ValidationCodes.CompanyDefaultFormAlreadyExists, second.ValidationResults.Single().Code);
            Assert.Equal("Plain Invoice", service.GetCompanyDefaultFormByFormType(context, CompanyDefaultFormType.ServiceInvoice));
            Assert.Equal("Statement", service.GetCompanyDefaultFormByFormType(context, CompanyDefaultFormType.Statement));
            // A form type that was never set reads back as null.
            Assert.Null(service.GetCompanyDefaultFormByFormType(context, CompanyDefaultFormType.PurchaseOrder));
        }

        [Fact]
        public void IdentifierSequence_ListsTheSequencesOfTheFileAlsoWhenItsContainerIsProcessed()
        {
            var context = RecordJournalTests.NewContext();
            var service = new IdentifierSequenceContainerService();

            // Processing even an empty container is expected to return the file's sequences. Both
            // lists must match the table's ids in table order.
            var processed = service.ProcessContainer(ARLiveDynamicType<IIdentifierSequenceContainer>.NewInstance(), context, false);

            var ids = context.Connection.Table<IdentifierSequenceEntity>().Select(s => s.RecordId);
            Assert.Equal(ids, service.GetAllSequences(context).Select(s => s.Id));
            Assert.Equal(ids, processed.IdentifierSequences.Select(s => s.Id));
        }

        [Fact]
        public void ProfitSplit_SavesEditsReadsAndDeletesASplitWithItsAllocations()
        {
            var context = RecordJournalTests.NewContext();
            var save = new ProfitSplitSaveContainerService();

            // Casts to the concrete result type so the test can read ProfitSplitId and the saved
            // split.
            var saved = (ProfitSplitContainerService.ProfitSplitContainerServiceResult)save.ProcessContainer(new ProfitSplitContainer { ProfitSplit = Split((20, 60m), (21, 40m)) }, context, false);
            var edit = save.GetProfitSplit(context).ProfitSplit;
            // Removes the last allocation, account 21, and raises the remaining one to 100 so that
            // the edited split still totals 100.
            edit.ProfitSplitAllocations.Remove(edit.ProfitSplitAllocations.Last());
            ((ProfitSplitAllocationEntity)edit.ProfitSplitAllocations.Single()).Percentage = 100m;
            Assert.Empty(save.ProcessContainer(new ProfitSplitContainer { ProfitSplit = edit }, context, false).ValidationResults);

            // The first save's result still holds two allocations, because the edit produced a
            // separate result.
            Assert.Equal(2, saved.ProfitSplit.ProfitSplitAllocations.Count);
            var all = save.GetAllProfitSplits(context).ProfitSplitList.Single();
            Assert.Equal((saved.ProfitSplitId, 20, 100m), (all.Id, all.ProfitSplitAllocations.Single().AccountId, all.ProfitSplitAllocations.Single().Percentage));
            // Deleting the split is expected to remove its allocation rows as well.
            Assert.Empty(new ProfitSplitDeleteContainerService().Delete(context, saved.ProfitSplitId, false));
            Assert.Empty(context.Connection.Table<ProfitSplitEntity>());
            Assert.Empty(context.Connection.Table<ProfitSplitAllocationEntity>());
        }

        /// <summary>
        /// Ninety percent to a single account fails the total rule, and 100 percent to Rent fails
        /// the equity rule.
        /// </summary>
        [Theory]
        [InlineData(20, 90, ValidationCodes.ProfitSplitAllocationsMustTotalOneHundred)]
        [InlineData(Rent, 100, ValidationCodes.ProfitSplitAccountMustBeEquity)]
        public void ProfitSplit_RefusesASplitThatDoesNotShareTheWholeProfitAmongEquityAccounts(int accountId, int percentage, ValidationCodes expected)
        {
            var result = new ProfitSplitSaveContainerService().ValidateContainer(new ProfitSplitContainer { ProfitSplit = Split((accountId, percentage)) }, RecordJournalTests.NewContext());

            Assert.Equal(expected, result.ValidationResults.Single().Code);
        }

        /// <summary>
        /// With lastMonth 6, the new year starts in month 7 of 2027 and the current financial year
        /// becomes 2028. With lastMonth 12, it starts in month 1 of 2027 and the current year stays
        /// 2027. In both cases the closing entry is dated the day before that start.
        /// </summary>
        [Theory]
        [InlineData(6, 2027, 7, 2028)]
        [InlineData(12, 2027, 1, 2027)]
        public void StartNewFinancialYear_ClosesProfitAndLossIntoRetainedEarningsAndAdvancesTheYear(int lastMonth, int year, int month, int currentFinancialYear)
        {
            var context = ContextWithProfit();

            Assert.Empty(new StartNewFinancialYearContainerService().ProcessContainer(NewYear(lastMonth), context, false).ValidationResults);

            // The closing entry is expected to be the only event marked IsSystem.
            var closing = context.Connection.Table<BusinessEventEntity>().Single(e => e.IsSystem);
            Assert.Equal(new DateTime(year, month, 1).AddDays(-1), closing.DateOccurred);
            var lines = context.Connection.Table<BusinessEventLineEntity>().Where(l => l.BusinessEventId == closing.RecordId).Select(l => (l.AccountId, l.Amount, l.IsCredit));
            // The closing lines reverse the profit and loss balances: Sales is debited 1000 and
            // Rent credited 400. Retained earnings is credited the difference, 1000 - 400 = 600.
            // The lines are expected in this order.
            Assert.Equal(new[] { (Sales, 1000m, false), (Rent, 400m, true), (RetainedEarnings, 600m, true) }, lines);
            Assert.Equal(new DateTime(year, month, 1), context.Connection.Table<AccountingPropertiesEntity>().Single().StartOfFinancialYear);
            var settings = context.Connection.Table<CompanySettingsEntity>().Single();
            Assert.Equal((currentFinancialYear, lastMonth), (settings.CurrentFinancialYear, settings.LastMonthInFinancialYear));
        }

        [Fact]
        public void StartNewFinancialYear_SharesTheProfitByTheSplitOfTheYear()
        {
            var context = ContextWithProfit();
            // Saves a split of 33.33 and 66.67 percent to accounts 20 and 21 before the year is
            // closed.
            new ProfitSplitSaveContainerService().ProcessContainer(new ProfitSplitContainer { ProfitSplit = Split((20, 33.33m), (21, 66.67m)) }, context, false);

            new StartNewFinancialYearContainerService().ProcessContainer(NewYear(6), context, false);

            var equity = context.Connection.Table<BusinessEventLineEntity>().Where(l => l.AccountId == 20 || l.AccountId == 21).Select(l => (l.AccountId, l.Amount, l.IsCredit));
            // The 600 profit is shared as 600 × 0.3333 = 199.98 and 600 × 0.6667 = 400.02, which
            // adds back to 600. Both shares are credits.
            Assert.Equal(new[] { (20, 199.98m, true), (21, 400.02m, true) }, equity);
        }

        [Fact]
        public void StartNewFinancialYear_RefusesAMonthOutOfRangeAndAFileWithoutCurrentEarningsAccount()
        {
            var context = RecordJournalTests.NewContext();

            // Month 13 is refused at validation with InvalidLastMonthOfFinancialYear.
            var result = new StartNewFinancialYearContainerService().ValidateContainer(NewYear(13), context);
            // Sets the current-earnings default account on the setting read from the connection to
            // null, and then expects processing to throw HuxleyDataException rather than return a
            // validation result.
            context.Connection.Table<DefaultAccountSettingEntity>().Single(s => s.SettingType == Huxley.API.Entities.DefaultAccountSettingType.CurrentEarningsAccountId).AccountId = null;

            Assert.Equal(ValidationCodes.InvalidLastMonthOfFinancialYear, result.ValidationResults.Single().Code);
            Assert.Throws<HuxleyDataException>(() => new StartNewFinancialYearContainerService().ProcessContainer(NewYear(6), context, false));
        }

        [Fact]
        public void RollbackFinancialYear_LoadsBothYearsAndUndoesTheStartOfTheNewYear()
        {
            var context = ContextWithProfit();
            new StartNewFinancialYearContainerService().ProcessContainer(NewYear(6), context, false);
            var service = new RollbackFinancialYearContainerService();

            // LoadContainer is read after the new year was started and before the rollback, so it
            // reports both the new year and the previous one.
            var loaded = service.LoadContainer(context);
            // The rollback is expected to remove the system closing entry and restore both the
            // start of year and the current financial year.
            Assert.Empty(service.ProcessContainer(ARLiveDynamicType<IRollbackFinancialYearContainer>.NewInstance(), context, false).ValidationResults);

            Assert.Equal((new DateTime(2027, 7, 1), new DateTime(2028, 6, 30)), (loaded.CurrentYear.Start, loaded.CurrentYear.End));
            Assert.Equal((new DateTime(2026, 7, 1), new DateTime(2027, 6, 30)), (loaded.PreviousYear.Start, loaded.PreviousYear.End));
            Assert.DoesNotContain(context.Connection.Table<BusinessEventEntity>(), e => e.IsSystem);
            Assert.Equal(new DateTime(2026, 7, 1), context.Connection.Table<AccountingPropertiesEntity>().Single().StartOfFinancialYear);
            Assert.Equal(2027, context.Connection.Table<CompanySettingsEntity>().Single().CurrentFinancialYear);
        }

        [Fact]
        public void RollbackFinancialYear_RefusesWhenNoNewYearWasStarted()
        {
            var context = RecordJournalTests.NewContext();

            // With no year started, the rollback is refused and the start of the financial year
            // stays unchanged.
            var result = new RollbackFinancialYearContainerService().ProcessContainer(ARLiveDynamicType<IRollbackFinancialYearContainer>.NewInstance(), context, false);

            Assert.Equal(ValidationCodes.NoFinancialYearToRollback, result.ValidationResults.Single().Code);
            Assert.Equal(new DateTime(2026, 7, 1), context.Connection.Table<AccountingPropertiesEntity>().Single().StartOfFinancialYear);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.ProfitSplit;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services.System
{
    /// <summary>
    /// Closes the current financial year: a system general journal dated on its last day brings each profit and loss
    /// account to nil against retained earnings, or against the partners' accounts by the shares of the year's profit
    /// split. Then the next year, ending in the given last month, becomes the current one.
    /// </summary>
    public class StartNewFinancialYearService
    {
        /// <summary>The first day of the new year: the day after the first end of lastMonth that follows the start of the current year.</summary>
        public static DateTime NewFirstDayFinancialYear(IAccountingPropertiesProjection accountingProperties, int lastMonth)
        {
            var start = accountingProperties.StartOfFinancialYear.Date;
            var firstDay = new DateTime(start.Year, lastMonth, 1).AddMonths(1);
            return firstDay > start ? firstDay : firstDay.AddYears(1);
        }

        public Tree<IBusinessOperation> StartNewFinancialYear(Tree<IBusinessOperation> tree, int lastMonth)
        {
            var firstDay = NewFirstDayFinancialYear(tree.GetAccountingProperties(), lastMonth);
            var closing = tree.AddChild(new InsertBusinessOperation<BusinessEventEntity>(new BusinessEventEntity
            {
                Type = (byte)BusinessEventType.General,
                IsSystem = true,
                IsPreviousFinancialYear = true,
                DateOccurred = firstDay.AddDays(-1),
                Memo = "Start a new financial year",
                Uid = Guid.NewGuid(),
                LifecycleUid = Guid.NewGuid()
            }));
            var summaries = tree.GetScopedValue<ScopedValues, IDictionary<int, IAccountRegisterSummaryProjection>>(ScopedValues.AccountRegisterSummaryScopeValue).Values;
            foreach (var summary in summaries)
            {
                AddLine(closing, summary.AccountId, -summary.Amount);
            }

            // A loss is a debit to equity, a profit a credit.
            var loss = summaries.Sum(s => s.Amount);
            var profitSplit = tree.GetScopedValue<ScopedValues, IProfitSplit>(ScopedValues.ProfitSplitScopedValue);
            if (profitSplit == null || profitSplit.ProfitSplitAllocations.Count == 0)
            {
                AddLine(closing, tree.GetDefaultAccountSettings()[DefaultAccountSettingType.RetainedEarnings].AccountId.Value, loss);
            }
            else
            {
                var allocations = profitSplit.ProfitSplitAllocations.ToList();
                var shared = 0m;
                foreach (var allocation in allocations)
                {
                    var share = allocation == allocations.Last() ? loss - shared : Math.Round(loss * allocation.Percentage / 100m, 2);
                    shared += share;
                    AddLine(closing, allocation.AccountId, share);
                }
            }

            SetCurrentFinancialYear(tree, firstDay, firstDay.AddYears(1).AddDays(-1));
            return tree;
        }

        /// <summary>Makes the year from firstDay to lastDay the current financial year of the company file.</summary>
        internal static void SetCurrentFinancialYear(Tree<IBusinessOperation> tree, DateTime firstDay, DateTime lastDay)
        {
            var accountingProperties = (AccountingPropertiesEntity)tree.GetAccountingProperties();
            var settings = (CompanySettingsEntity)tree.GetScopedValue<ScopedValues, ICompanySettingsProjection>(ScopedValues.CompanySettingsProjection);
            accountingProperties.StartOfFinancialYear = firstDay;
            settings.CurrentFinancialYear = lastDay.Year;
            settings.LastMonthInFinancialYear = lastDay.Month;
            tree.AddChild(new UpdateBusinessOperation<AccountingPropertiesEntity>(accountingProperties, accountingProperties));
            tree.AddChild(new UpdateBusinessOperation<CompanySettingsEntity>(settings, settings));
        }

        private static void AddLine(Tree<IBusinessOperation> closing, int accountId, decimal debit)
        {
            if (debit != 0)
            {
                closing.AddChild(new InsertBusinessOperation<BusinessEventLineEntity>(new BusinessEventLineEntity
                {
                    LineNumber = closing.Children.Count + 1,
                    AccountId = accountId,
                    Amount = Math.Abs(debit),
                    IsCredit = debit < 0
                }));
            }
        }
    }
}

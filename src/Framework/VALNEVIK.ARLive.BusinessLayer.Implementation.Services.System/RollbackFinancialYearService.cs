using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Services.API.Events;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services.System
{
    /// <summary>Undoes the last start of a new financial year: its year-end journals are deleted and the previous year is the current one again.</summary>
    public class RollbackFinancialYearService
    {
        /// <summary>The day after the year-end journals that closed the year before the previous one, as the tree holds it; else a year before the current year.</summary>
        public static DateTime GetFirstDayOfPreviousFinancialYear(Tree<IBusinessOperation> tree, IAccountingPropertiesProjection accountingProperties)
        {
            return tree.GetScopedValue<ScopedValues, DateTime?>(ScopedValues.GLFinancialYearRollbackDate) ?? accountingProperties.StartOfFinancialYear.AddYears(-1);
        }

        public Tree<IBusinessOperation> RollbackFinancialYear(Tree<IBusinessOperation> tree)
        {
            var accountingProperties = tree.GetAccountingProperties();
            var yearEndJournals = tree.GetScopedValue<ScopedValues, IEnumerable<ISAPIGeneralAccountingEvent>>(ScopedValues.StartNewFinancialYearGeneralAccountingEvents);
            new GeneralAccountingService().DeleteItems(tree, yearEndJournals.Cast<IGeneralAccountingEvent>().ToList());
            StartNewFinancialYearService.SetCurrentFinancialYear(tree, GetFirstDayOfPreviousFinancialYear(tree, accountingProperties), accountingProperties.StartOfFinancialYear.AddDays(-1));
            return tree;
        }
    }
}

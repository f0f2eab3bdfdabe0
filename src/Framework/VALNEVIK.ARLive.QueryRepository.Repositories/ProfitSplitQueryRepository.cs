/*
 * Reads profit splits with their allocations as new entity copies keyed by id. Lookup by id and
 * the current year's split both build on GetAll, so each call re-reads both tables.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Entities.ProfitSplit;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    /// <summary>Reads the profit splits, each a copy with its allocations.</summary>
    public class ProfitSplitQueryRepository
    {
        public IDictionary<int, IProfitSplit> GetAll(IExecutionContext executionContext)
        {
            // Allocations are read once and matched to each split in memory.
            var allocations = executionContext.Connection.Table<ProfitSplitAllocationEntity>().ToList();
            // Each split and allocation is copied into a new entity with IsNew false. Fields not
            // listed here keep their default values.
            return executionContext.Connection.Table<ProfitSplitEntity>().ToDictionary(e => e.RecordId, e => (IProfitSplit)new ProfitSplitEntity
            {
                RecordId = e.RecordId,
                IsNew = false,
                Name = e.Name,
                FinancialYear = e.FinancialYear,
                ProfitSplitAllocations = allocations.Where(a => a.ProfitSplitId == e.RecordId)
                    .Select(a => (IProfitSplitAllocation)new ProfitSplitAllocationEntity { RecordId = a.RecordId, IsNew = false, ProfitSplitId = a.ProfitSplitId, AccountId = a.AccountId, Percentage = a.Percentage })
                    .ToList()
            });
        }

        public IProfitSplit GetById(IExecutionContext executionContext, int id)
        {
            // Returns null when no split has the id; the whole table is rebuilt for this one
            // lookup.
            return this.GetAll(executionContext).TryGetValue(id, out var profitSplit) ? profitSplit : null;
        }

        /// <summary>The last profit split saved for the current financial year; null when there is none.</summary>
        public IProfitSplit GetCurrentProfitSplit(IExecutionContext executionContext)
        {
            var currentYear = new CompanySettingsQueryRepository().GetCompanySettings(executionContext).CurrentFinancialYear;
            // Of this year's splits, the one with the highest Id is returned.
            return this.GetAll(executionContext).Values.Where(p => p.FinancialYear == currentYear).OrderBy(p => p.Id).LastOrDefault();
        }
    }
}

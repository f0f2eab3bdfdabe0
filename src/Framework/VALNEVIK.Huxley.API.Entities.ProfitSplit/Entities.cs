/*
 * Describes a profit split: a named split for one financial year, holding allocations that each
 * pair an account with a percentage.
 */
using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Entities.ProfitSplit
{
    public interface IProfitSplit
    {
        int Id { get; set; }

        string Name { get; }

        bool IsNew { get; }

        int FinancialYear { get; }

        ICollection<IProfitSplitAllocation> ProfitSplitAllocations { get; }
    }

    public interface IProfitSplitAllocation
    {
        int Id { get; set; }

        int AccountId { get; }

        decimal Percentage { get; }
    }
}

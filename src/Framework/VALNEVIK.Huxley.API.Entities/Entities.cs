using System;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Entities
{
    public enum CardType
    {
        Customer = 1,
        Supplier = 2,
        Employee = 3,
        Personal = 4
    }

    public enum DefaultAccountSettingType
    {
        RetainedEarnings = 1,
        CurrentYearEarnings = 2,
        HistoricalBalancing = 3
    }

    public interface IBusinessEventLine
    {
        int Id { get; set; }

        int AccountId { get; set; }

        decimal Amount { get; set; }

        bool IsCredit { get; set; }

        int? JobId { get; set; }

        int? TaxCodeId { get; set; }

        string Memo { get; set; }

        int? PayrollCategoryId { get; set; }

        decimal? Hours { get; set; }
    }

    public interface IGeneralAccountingEvent
    {
        int Id { get; set; }

        bool IsNew { get; set; }

        DateTime DateOccurred { get; set; }

        string Description { get; set; }

        string Memo { get; set; }

        int? ForeignCurrencyId { get; set; }

        int? SourceTemplateId { get; set; }

        int? ReversalBusinessEventId { get; set; }

        IList<IBusinessEventLine> Lines { get; }
    }

    public enum ChangeType
    {
        Added,
        Modified,
        Deleted
    }
}

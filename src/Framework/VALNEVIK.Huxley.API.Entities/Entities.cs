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

    /// <summary>A sender that the company's e-mails go out as; its id is the default e-mail sender's id.</summary>
    public interface ICompanySendEmailProfile
    {
        int Id { get; set; }

        bool IsNew { get; set; }

        string SenderName { get; set; }

        string SenderEmailAddress { get; set; }

        bool IsDefault { get; set; }
    }

    public interface IIntCompanyPreferences
    {
        int Id { get; set; }

        bool IsNew { get; set; }

        bool UseTimesheets { get; set; }

        DayOfWeek? UseTimesheetsWeekStarts { get; set; }

        ICompanySendEmailProfile DefaultSendEmailProfile { get; set; }
    }
}

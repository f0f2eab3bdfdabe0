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

    /// <summary>Money received into or paid from a bank account (AccountId), allocated to the accounts of its lines.</summary>
    public interface ICashEvent
    {
        int Id { get; set; }

        bool IsNew { get; set; }

        int? CardId { get; set; }

        int? AccountId { get; set; }

        DateTime DateOccurred { get; set; }

        string Description { get; set; }

        string Memo { get; set; }

        int? ForeignCurrencyId { get; set; }

        int? ReversalBusinessEventId { get; set; }

        IList<IBusinessEventLine> Lines { get; }
    }

    public interface ICashReceiptEvent : ICashEvent
    {
        int? ReversedCashReceiptEventId { get; set; }

        PaymentBankingDetails PaymentBankingDetails { get; set; }
    }

    public interface ICashPaymentEvent : ICashEvent
    {
        int? ReversedCashPaymentEventId { get; set; }
    }

    public class PaymentBankingDetails
    {
        public int PaymentMethodId { get; set; }
    }

    /// <summary>A sale or a purchase bill: an event with a card whose lines may sell or buy items.</summary>
    public interface IInvoiceEvent
    {
        int Id { get; set; }

        bool IsNew { get; set; }

        int? CardId { get; set; }

        DateTime DateOccurred { get; set; }

        IList<IBusinessEventLine> Lines { get; }
    }

    public interface ISaleEvent : IInvoiceEvent
    {
    }

    public interface IPurchaseEvent : IInvoiceEvent
    {
    }
}

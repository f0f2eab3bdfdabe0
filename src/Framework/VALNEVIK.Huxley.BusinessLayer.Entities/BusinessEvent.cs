using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Services.API.Events;

namespace VALNEVIK.Huxley.BusinessLayer.Entities
{
    public class BusinessEvent
    {
        public int Id { get; set; }

        public bool IsNew { get; set; }

        public byte Type { get; set; }

        public DateTime DateOccurred { get; set; }

        /// <summary>The date the event had when it was loaded from the company file; DateTime.MinValue for a new event.</summary>
        public DateTime FirstLoadedDateOccurred { get; set; }

        /// <summary>The event's ID number (e.g. GJ000001), given by SequenceNumberVisitor when empty.</summary>
        public string Description { get; set; }

        public string Memo { get; set; }

        public int? CardId { get; set; }

        public int? ForeignCurrencyId { get; set; }

        public int? SourceTemplateId { get; set; }

        public int? ReversalBusinessEventId { get; set; }

        public bool IsPreviousFinancialYear { get; set; }

        public Guid Uid { get; set; }

        public Guid LifecycleUid { get; set; }

        public IList<IBusinessEventLine> Lines { get; } = new List<IBusinessEventLine>();

        /// <summary>The bank account that a cash receipt is deposited into or a cash payment is paid from.</summary>
        public int? AccountId { get; set; }

        public decimal? CachedAmount { get; set; }

        public byte? EmployeePaymentMethod { get; set; }
    }

    public class BusinessEventLine : IBusinessEventLine
    {
        public int Id { get; set; }

        public int AccountId { get; set; }

        public decimal Amount { get; set; }

        public bool IsCredit { get; set; }

        public int? JobId { get; set; }

        public int? TaxCodeId { get; set; }

        public string Memo { get; set; }

        public int? PayrollCategoryId { get; set; }

        public decimal? Hours { get; set; }
    }

    public class GeneralAccountingEvent : BusinessEvent, ISAPIGeneralAccountingEvent
    {
        public GeneralAccountingEvent()
        {
            this.Type = (byte)VALNEVIK.Huxley.API.Enums.BusinessEventType.General;
        }
    }

    public class CashReceiptEvent : BusinessEvent, ISAPICashReceiptEvent
    {
        public CashReceiptEvent()
        {
            this.Type = (byte)VALNEVIK.Huxley.API.Enums.BusinessEventType.CashReceipt;
        }

        public int? ReversedCashReceiptEventId { get; set; }

        public PaymentBankingDetails PaymentBankingDetails { get; set; }
    }

    public class CashPaymentEvent : BusinessEvent, ISAPICashPaymentEvent
    {
        public CashPaymentEvent()
        {
            this.Type = (byte)VALNEVIK.Huxley.API.Enums.BusinessEventType.CashPayment;
        }

        public int? ReversedCashPaymentEventId { get; set; }
    }

    public class SaleEvent : BusinessEvent, ISAPISaleEvent
    {
        public SaleEvent()
        {
            this.Type = (byte)VALNEVIK.Huxley.API.Enums.CoreEventType.SaleEvent;
        }
    }

    public class PurchaseEvent : BusinessEvent, ISAPIPurchaseEvent
    {
        public PurchaseEvent()
        {
            this.Type = (byte)VALNEVIK.Huxley.API.Enums.BusinessEventType.PurchaseBill;
        }
    }

    /// <summary>A line of a sale or a purchase bill.</summary>
    public class InvoiceLine : BusinessEventLine, API.Entities.Lines.ISaleEventFinancialLine, API.Entities.Lines.IPurchaseEventFinancialLine
    {
    }

    public class InvoiceItemLine : InvoiceLine, API.Entities.Lines.ISaleEventItemLine, API.Entities.Lines.IPurchaseEventItemLine
    {
        public int? ItemId { get; set; }

        public decimal Quantity { get; set; }
    }

    /// <summary>An employee's pay: its lines are the pay's journal (wages, tax, deductions, superannuation, net pay).</summary>
    public class EmployeePaymentEvent : BusinessEvent, ISAPIEmployeePaymentEvent
    {
        public EmployeePaymentEvent()
        {
            this.Type = (byte)VALNEVIK.Huxley.API.Enums.BusinessEventType.EmployeePayment;
        }

        Guid? ISAPIEmployeePaymentEvent.UID
        {
            get { return this.Uid; }
            set { this.Uid = value.GetValueOrDefault(); }
        }
    }

    /// <summary>A payment of superannuation liabilities: a line clearing each liability's payable account, and the total paid from the bank account.</summary>
    public class PaySuperannuationEvent : BusinessEvent, IGeneralAccountingEvent
    {
        public PaySuperannuationEvent()
        {
            this.Type = (byte)VALNEVIK.Huxley.API.Enums.BusinessEventType.PaySuper;
        }
    }

    public class PaySuperannuationLine : BusinessEventLine
    {
        /// <summary>The pay's superannuation payable line that the line pays.</summary>
        public int EmployeePaymentEventLineId { get; set; }
    }
}

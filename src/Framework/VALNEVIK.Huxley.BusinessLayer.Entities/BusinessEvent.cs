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

    /// <summary>An employee's pay: its lines are the pay's journal (wages, tax, deductions, superannuation, net pay).</summary>
    public class EmployeePaymentEvent : BusinessEvent, ISAPIEmployeePaymentEvent
    {
        public EmployeePaymentEvent()
        {
            this.Type = (byte)VALNEVIK.Huxley.API.Enums.BusinessEventType.EmployeePayment;
        }
    }
}

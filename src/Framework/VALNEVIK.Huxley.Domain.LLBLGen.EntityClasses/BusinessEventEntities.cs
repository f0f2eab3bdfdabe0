/*
 * Plain property classes for a business event and its lines, built on the ORM's EntityBase2 base
 * and holding no logic of their own.
 */
using System;
using System.Collections.Generic;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    public class BusinessEventEntity : EntityBase2
    {
        public int RecordId { get; set; }

        /// <summary>
        /// A raw byte code, so BusinessEventAction, which is declared over byte, casts to and from
        /// it directly.
        /// </summary>
        public byte Type { get; set; }

        public bool IsSystem { get; set; }

        /// <summary>The event's ID number.</summary>
        public string Description { get; set; }

        public string Memo { get; set; }

        /// <summary>
        /// Not nullable: when left unset it holds DateTime.MinValue.
        /// </summary>
        public DateTime DateOccurred { get; set; }

        public int? CardId { get; set; }

        public int? ForeignCurrencyId { get; set; }

        public int? SourceTemplateId { get; set; }

        public int? ReversalBusinessEventId { get; set; }

        public bool IsPreviousFinancialYear { get; set; }

        public Guid? Uid { get; set; }

        public Guid? LifecycleUid { get; set; }

        /// <summary>
        /// System.Text.Json neither reads nor writes this list, so a serialized event carries no
        /// lines, and a deserialized event starts with this empty list.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public List<BusinessEventLineEntity> BusinessEventLines { get; set; } = new List<BusinessEventLineEntity>();

        /// <summary>The bank account a payment is made from or a receipt is deposited into.</summary>
        public int? AccountId { get; set; }

        public decimal? CachedAmount { get; set; }

        public byte? EmployeePaymentMethod { get; set; }
    }

    public class BusinessEventLineEntity : EntityBase2
    {
        public int RecordId { get; set; }

        public int BusinessEventId { get; set; }

        public int LineNumber { get; set; }

        public int AccountId { get; set; }

        public decimal Amount { get; set; }

        public bool IsCredit { get; set; }

        public int? JobId { get; set; }

        public int? TaxCodeId { get; set; }

        public string Memo { get; set; }

        public int? ItemId { get; set; }

        /// <summary>
        /// Not nullable: a line with no item still has a Quantity, which is 0 unless set.
        /// </summary>
        public decimal Quantity { get; set; }

        public int? PayrollCategoryId { get; set; }

        public decimal? Hours { get; set; }

        /// <summary>A pay super line: the pay's superannuation payable line it pays.</summary>
        public int? EmployeePaymentEventLineId { get; set; }
    }
}

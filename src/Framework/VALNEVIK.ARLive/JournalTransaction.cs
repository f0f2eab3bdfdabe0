/*
 * Declares the shape of a journal transaction and its lines, where each line points back to its
 * parent transaction, plus a small decimal wrapper for amounts.
 */
using System;
using System.Collections.Generic;

namespace VALNEVIK.ARLive
{
    /// <summary>The legacy journal transaction of a business event.</summary>
    public interface IJournalTransaction
    {
        int BusinessEventId { get; set; }

        DateTime DateOccurred { get; set; }

        ICollection<IJournalLine> JournalLines { get; }
    }

    public interface IJournalLine
    {
        int AccountId { get; set; }

        string Description { get; set; }

        int? JobId { get; set; }

        /// <summary>
        /// Amount has only a getter, so the line's Money object can't be swapped, though its Value
        /// can still be set.
        /// </summary>
        Money Amount { get; }

        bool IsCredit { get; set; }

        bool Cleared { get; set; }

        DateTime? ReconciledDate { get; set; }

        IJournalTransaction JournalParent { get; set; }
    }

    public class Money
    {
        public decimal Value { get; set; }
    }
}

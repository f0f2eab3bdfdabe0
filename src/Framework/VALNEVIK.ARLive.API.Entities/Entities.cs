/*
 * Declares the API shape of a journal transaction: a business event id and date, plus lines that
 * each name an account, an optional job, a read-only Money amount, a credit flag, and cleared and
 * reconciled state.
 */
using System;
using System.Collections.Generic;

namespace VALNEVIK.ARLive.API.Entities
{
    /// <summary>The journal transaction of a business event, as the API gives it.</summary>
    public interface IJournalTransaction
    {
        int BusinessEventId { get; set; }

        DateTime DateOccurred { get; set; }

        ICollection<IJournalTransactionLine> JournalLines { get; }
    }

    public interface IJournalTransactionLine
    {
        int AccountId { get; set; }

        string Description { get; set; }

        int? JobId { get; set; }

        Money Amount { get; }

        bool IsCredit { get; set; }

        bool Cleared { get; set; }

        DateTime? ReconciledDate { get; set; }
    }
}

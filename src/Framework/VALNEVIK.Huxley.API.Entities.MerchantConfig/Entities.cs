/*
 * Holds the invoice settings a data file gets from the merchant service: on/off switches for
 * sharing, export, offline payments and unverified bank accounts, and grace-period durations,
 * stage and end date that may be absent.
 */
using System;

namespace VALNEVIK.Huxley.API.Entities.MerchantConfig
{
    /// <summary>What the merchant service lets a data file do with its invoices.</summary>
    public interface IInvoiceControls
    {
        bool ShareLink { get; set; }

        bool ShareEmail { get; set; }

        bool ExportPdf { get; set; }

        bool ExportDownload { get; set; }

        bool OfflinePayments { get; set; }

        bool AllowUnverifiedBankAccount { get; set; }

        int? GracePeriodInitialDuration { get; set; }

        int? GracePeriodSubmissionDuration { get; set; }

        string GracePeriodStage { get; set; }

        DateTime? GracePeriodEndDate { get; set; }

        string ControlFlow { get; set; }
    }
}

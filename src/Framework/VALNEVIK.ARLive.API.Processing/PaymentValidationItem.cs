/*
 * Packs a text for the payment-identification service together with the invoice details it belongs
 * to. All three public factories go through the private Create. For an invoice comment, the
 * detail's own Comment becomes the content; for an e-mail, the given text does. Both of these wrap
 * the single detail in a new list and leave TemplateId null. The template factory takes its list
 * and template id as given. Setters are private, so only these factories set the properties.
 */
using System.Collections.Generic;

namespace VALNEVIK.ARLive.API.Processing
{
    /// <summary>A text sent to the payment-identification service, with the invoices it belongs to.</summary>
    public class PaymentValidationItem
    {
        public string ResourceId { get; private set; }

        public string Content { get; private set; }

        public string TemplateId { get; private set; }

        public List<PaymentValidationTransactionDetail> Details { get; private set; }

        public static PaymentValidationItem CreateFromInvoiceComment(string resourceId, PaymentValidationTransactionDetail detail)
        {
            // A null detail throws NullReferenceException here, because its Comment is read.
            return Create(resourceId, detail.Comment, new List<PaymentValidationTransactionDetail> { detail }, null);
        }

        public static PaymentValidationItem CreateFromEmail(string resourceId, string emailContent, PaymentValidationTransactionDetail detail)
        {
            return Create(resourceId, emailContent, new List<PaymentValidationTransactionDetail> { detail }, null);
        }

        public static PaymentValidationItem CreateFromTemplateWithDetails(string resourceId, string templateContent,
            List<PaymentValidationTransactionDetail> details, string templateId)
        {
            return Create(resourceId, templateContent, details, templateId);
        }

        private static PaymentValidationItem Create(string resourceId, string content, List<PaymentValidationTransactionDetail> details, string templateId)
        {
            return new PaymentValidationItem { ResourceId = resourceId, Content = content, Details = details, TemplateId = templateId };
        }
    }
}

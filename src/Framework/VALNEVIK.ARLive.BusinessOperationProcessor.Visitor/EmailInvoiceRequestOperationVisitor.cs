/*
 * Passes each e-mail request operation in the operation tree to the injected e-mail invoice
 * service. Every other node is left alone, and no child operation is added to the tree.
 */
using VALNEVIK.ARLive.BusinessLayer.API.Services;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>Hands the invoice e-mails of the tree to the e-mail invoice service.</summary>
    public class EmailInvoiceRequestOperationVisitor : ApplyVisitor<IBusinessOperation>
    {
        /// <summary>
        /// Set once by the constructor; the visitor only ever calls SendEmails on it.
        /// </summary>
        private readonly IEmailInvoiceService emailInvoiceService;

        public EmailInvoiceRequestOperationVisitor(IEmailInvoiceService emailInvoiceService)
        {
            this.emailInvoiceService = emailInvoiceService;
        }

        public override void Visit(Tree<IBusinessOperation> node)
        {
            if (node.Item is EmailRequestBusinessOperation request)
            {
                // The data file, company name, details and properties go to the service as they
                // are. There is no try block, so an exception from the service leaves Visit.
                this.emailInvoiceService.SendEmails(request.DataFileGuid, request.CompanyName, request.EmailDetails, request.EmailProperties);
            }
        }
    }
}

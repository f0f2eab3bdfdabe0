namespace VALNEVIK.ARLive.API.Processing
{
    /// <summary>The invoice that a text sent for payment validation belongs to.</summary>
    public class PaymentValidationTransactionDetail
    {
        public string InvoiceNumber { get; set; }

        public string Comment { get; set; }
    }
}

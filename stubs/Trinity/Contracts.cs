// Stand-in for the Trinity SDK (VALNEVIK.Trinity.SDK.Contracts): the answers of the Trinity document service.
using System;
using System.Collections.Generic;

namespace VALNEVIK.Trinity.SDK.Contracts
{
    public class BeginUploadResponse
    {
        public string Url { get; set; }

        public string Key { get; set; }

        public BeginUploadFields Fields { get; set; }

        public string FileFieldKey { get; set; }
    }

    /// <summary>The fields of the presigned S3 POST form.</summary>
    public class BeginUploadFields
    {
        public string AwsAccessKeyId { get; set; }

        public string Key { get; set; }

        public string Policy { get; set; }

        public string Signature { get; set; }

        public string SuccessActionStatus { get; set; }

        public string Acl { get; set; }

        public string XamzServerSideEncryption { get; set; }
    }

    public class EndS3UploadResponse
    {
        public string Id { get; set; }

        public InTrayData InTrayData { get; set; }

        public string Channel { get; set; }

        public DateTime? ReceivedOn { get; set; }

        public string Source { get; set; }

        public string Status { get; set; }

        public string GlobalBusinessNumber { get; set; }

        public string DocumentId { get; set; }
    }

    public class MetadataResponse
    {
        public string Id { get; set; }

        public InTrayData InTrayData { get; set; }

        public string Channel { get; set; }

        public string ThumbnailUrl { get; set; }

        public bool Landscape { get; set; }

        public bool MultiplePages { get; set; }

        public DateTime? ReceivedAt { get; set; }

        public string Source { get; set; }

        public string Status { get; set; }

        public string BusinessSerialNumber { get; set; }

        public string DocumentId { get; set; }
    }

    /// <summary>What Trinity read from a bill.</summary>
    public class InTrayData
    {
        public string Abn { get; set; }

        public decimal? GstAmount { get; set; }

        public decimal? InvoiceAmount { get; set; }

        public DateTime? InvoiceDate { get; set; }

        public DateTime? InvoiceDueDate { get; set; }

        public string InvoiceNumber { get; set; }

        public decimal? TotalExcludingGst { get; set; }

        public string SupplierBusinessNumber { get; set; }

        public string Comment { get; set; }

        public string PaymentUrl { get; set; }

        public string BillNumber { get; set; }

        public DateTime? DateIssued { get; set; }

        public decimal? TotalAmount { get; set; }

        public decimal? TaxAmount { get; set; }

        public decimal? TotalAmountExcludingTax { get; set; }

        public bool? IsTaxInclusive { get; set; }

        public List<LineItem> LineItems { get; set; }
    }

    public class LineItem
    {
        public string Description { get; set; }

        public decimal? Amount { get; set; }

        public string ItemId { get; set; }

        public decimal? Quantity { get; set; }

        public decimal? UnitPrice { get; set; }

        public string TaxType { get; set; }

        public string AccountCode { get; set; }

        public string Job { get; set; }
    }
}

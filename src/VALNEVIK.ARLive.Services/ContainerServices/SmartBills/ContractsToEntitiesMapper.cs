/*
 * Converts Trinity SDK response contracts into the entity interfaces the in-tray uses, creating
 * each entity through ARLiveDynamicType<T>.NewInstance rather than a concrete class.
 * MapToS3UploadInfo turns a begin-upload response into the URL, object key and form fields a
 * client posts to S3. The two document mappers turn an end-upload response or a metadata response
 * into an IDocument, copying invoice data and line items when present. The class holds no state,
 * so its methods can be called in any order.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Trinity.SDK.Contracts;

namespace VALNEVIK.ARLive.Services.ContainerServices.SmartBills
{
    public static class ContractsToEntitiesMapper
    {
        /// <summary>
        /// Copies the presigned S3 POST target: the upload URL, the object key, and the policy
        /// fields that must go with the file in a multipart form post. Every form entry
        /// dereferences response.Fields, so a null Fields throws NullReferenceException.
        /// </summary>
        public static IInTrayDocumentUploadToS3Info MapToS3UploadInfo(BeginUploadResponse response)
        {
            IInTrayDocumentUploadToS3Info info = ARLiveDynamicType<IInTrayDocumentUploadToS3Info>.NewInstance();

            info.UploadUrl = response.Url;
            info.Key = response.Key;
            // The keys are the standard S3 POST form field names, so their spelling matters.
            // StringDictionary compares keys case-insensitively and stores them lower-cased, so
            // enumerating it yields awsaccesskeyid rather than AWSAccessKeyId.
            info.FormParameters = new System.Collections.Specialized.StringDictionary
            {
                {"AWSAccessKeyId", response.Fields.AwsAccessKeyId},
                {"key", response.Fields.Key},
                {"policy", response.Fields.Policy},
                {"signature", response.Fields.Signature},
                {"success_action_status", response.Fields.SuccessActionStatus},
                {"acl", response.Fields.Acl},
                {"x-amz-server-side-encryption", response.Fields.XamzServerSideEncryption},
            };
            // The form field that carries the file bytes is named by the response, not fixed here.
            info.FileFormFieldName = response.FileFieldKey;

            return info;
        }

        /// <summary>
        /// Builds the IDocument returned once an upload finishes. The thumbnail URL is supplied by
        /// the caller rather than read from the response. When InTrayData is null, the header
        /// fields are still set and InTrayData is left as the new instance created it.
        /// </summary>
        public static IDocument MapEndUploadResultToInTrayDocument(EndS3UploadResponse response, string thumbnailUrl)
        {
            IDocument document = ARLiveDynamicType<IDocument>.NewInstance();

            if (response.InTrayData != null)
            {
                IInTrayDocumentData data = ARLiveDynamicType<IInTrayDocumentData>.NewInstance();

                data.Abn = response.InTrayData.Abn;
                data.GstAmount = response.InTrayData.GstAmount;
                data.InvoiceAmount = response.InTrayData.InvoiceAmount;
                data.InvoiceDate = response.InTrayData.InvoiceDate;
                data.InvoiceDueDate = response.InTrayData.InvoiceDueDate;
                data.InvoiceNumber = response.InTrayData.InvoiceNumber;
                data.TotalExcludingGst = response.InTrayData.TotalExcludingGst;
                data.SupplierBusinessNumber = response.InTrayData.SupplierBusinessNumber;
                data.Comment = response.InTrayData.Comment;
                data.PaymentUrl = response.InTrayData.PaymentUrl;
                data.BillNumber = response.InTrayData.BillNumber;
                data.DateIssued = response.InTrayData.DateIssued;
                data.TotalAmount = response.InTrayData.TotalAmount;
                data.TaxAmount = response.InTrayData.TaxAmount;
                data.TotalAmountExcludingTax = response.InTrayData.TotalAmountExcludingTax;
                data.IsTaxInclusive = response.InTrayData.IsTaxInclusive;
                // IsFromAPI depends on the document's channel, not on the extracted data. It is
                // true only for an exact, case-sensitive match of "public_api", so "Public_API" or
                // null gives false.
                data.IsFromAPI = response.Channel == "public_api";
                if (response.InTrayData.LineItems != null)
                {
                    foreach (LineItem item in response.InTrayData.LineItems)
                    {
                        IInTrayDocumentLineItem lineItem = ARLiveDynamicType<IInTrayDocumentLineItem>.NewInstance();

                        lineItem.Description = item.Description;
                        // Nullable numbers collapse to 0 when absent. For example, a line with
                        // Quantity null and UnitPrice 12.5 maps to Quantity 0 and UnitPrice 12.5,
                        // so after mapping a real zero cannot be told apart from a missing value.
                        lineItem.Amount = item.Amount.GetValueOrDefault();
                        lineItem.ItemNumber = item.ItemId;
                        lineItem.Quantity = item.Quantity.GetValueOrDefault();
                        lineItem.UnitPrice = item.UnitPrice.GetValueOrDefault();
                        lineItem.TaxType = item.TaxType;
                        lineItem.AccountCode = item.AccountCode;
                        lineItem.Job = item.Job;

                        data.LineItems.Add(lineItem);
                    }
                }

                document.InTrayData = data;
            }

            // Name and DocumentId both take the in-tray id, while AttachmentId takes the
            // response's separate DocumentId field. The two ids are different values and must not
            // be swapped.
            document.Name = response.Id;
            document.ThumbnailUri = thumbnailUrl;
            document.ReceivedOn = response.ReceivedOn;
            document.SourceIp = response.Source;
            document.Status = response.Status;
            document.BusinessSerialNumber = response.GlobalBusinessNumber;
            document.Channel = response.Channel;
            document.DocumentId = response.Id;
            document.AttachmentId = response.DocumentId;

            return document;
        }

        /// <summary>
        /// Builds an IDocument from stored metadata for listing. Field copying matches the
        /// end-upload mapper, with orientation, multipage and relationship data added.
        /// </summary>
        public static IDocument MapToInTrayDocument(MetadataResponse metadataResponse)
        {
            IDocument document = ARLiveDynamicType<IDocument>.NewInstance();

            document.DocumentId = metadataResponse.Id;

            InTrayData inTrayData = metadataResponse.InTrayData;

            if (inTrayData != null) //requirement: display the document even if data is null
            {
                IInTrayDocumentData data = ARLiveDynamicType<IInTrayDocumentData>.NewInstance();

                data.Abn = inTrayData.Abn;
                data.GstAmount = inTrayData.GstAmount;
                data.InvoiceAmount = inTrayData.InvoiceAmount;
                data.InvoiceDate = inTrayData.InvoiceDate;
                data.InvoiceDueDate = inTrayData.InvoiceDueDate;
                data.InvoiceNumber = inTrayData.InvoiceNumber;
                data.TotalExcludingGst = inTrayData.TotalExcludingGst;
                data.SupplierBusinessNumber = inTrayData.SupplierBusinessNumber;
                data.PaymentUrl = inTrayData.PaymentUrl;
                data.Comment = inTrayData.Comment;
                data.BillNumber = inTrayData.BillNumber;
                data.DateIssued = inTrayData.DateIssued;
                data.TotalAmount = inTrayData.TotalAmount;
                data.TaxAmount = inTrayData.TaxAmount;
                data.TotalAmountExcludingTax = inTrayData.TotalAmountExcludingTax;
                data.IsTaxInclusive = inTrayData.IsTaxInclusive;
                data.IsFromAPI = metadataResponse.Channel == "public_api";
                // LineItems is replaced with a fresh list, so a document whose data has no line
                // items exposes an empty list.
                data.LineItems = new List<IInTrayDocumentLineItem>();

                if (metadataResponse.InTrayData.LineItems != null)
                {
                    foreach (LineItem lineItem in metadataResponse.InTrayData.LineItems)
                    {
                        IInTrayDocumentLineItem entityItem = ARLiveDynamicType<IInTrayDocumentLineItem>.NewInstance();

                        entityItem.Description = lineItem.Description;
                        entityItem.Amount = lineItem.Amount.GetValueOrDefault();
                        entityItem.ItemNumber = lineItem.ItemId;
                        entityItem.Quantity = lineItem.Quantity.GetValueOrDefault();
                        entityItem.UnitPrice = lineItem.UnitPrice.GetValueOrDefault();
                        entityItem.TaxType = lineItem.TaxType;
                        entityItem.AccountCode = lineItem.AccountCode;
                        entityItem.Job = lineItem.Job;

                        data.LineItems.Add(entityItem);
                    }
                }

                document.InTrayData = data;
            }

            document.Name = metadataResponse.Id;
            document.ThumbnailUri = metadataResponse.ThumbnailUrl;
            document.IsLandscape = metadataResponse.Landscape;
            document.IsMultipage = metadataResponse.MultiplePages;
            document.ReceivedOn = metadataResponse.ReceivedAt;
            document.SourceIp = metadataResponse.Source;
            document.Status = metadataResponse.Status;
            document.BusinessSerialNumber = metadataResponse.BusinessSerialNumber;
            document.Channel = metadataResponse.Channel;
            // Adds one relationship keyed "inTrayId" whose value is the in-tray id, linking the
            // document to its in-tray record.
            document.Relationships = new[]
                                     {
                                         new AttachmentRelationship
                                         {
                                             Key = "inTrayId",
                                             Value = metadataResponse.Id
                                         }
                                     };
            // AttachmentId comes from the metadata's DocumentId, not from its Id, matching the
            // end-upload mapper.
            document.AttachmentId = metadataResponse.DocumentId;

            return document;
        }
    }
}

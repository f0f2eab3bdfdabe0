/*
 * Tests of Smart Bills: syncing the in-tray between the file's LinkedDocument table and the
 * document service, uploads, the file's unique email, the linked document commands and queries,
 * and the payment and purchase queries. NewContext adds the document service settings to a fresh
 * company file. Trinity reaches the document service for the file's guid, so tests can seed
 * documents with Bill and read back their status. Rows reads the LinkedDocument table that the
 * services under test write to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.CommandServices.SmartBills;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.Filters.PurchaseEvents;
using VALNEVIK.ARLive.Services.CommandServices.SmartBills;
using VALNEVIK.ARLive.Services.ContainerServices.SmartBills;
using VALNEVIK.ARLive.Services.QueryServices.SmartBills;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.Types;
using VALNEVIK.Trinity.SDK.Contracts;
using VALNEVIK.Trinity.Stubs;
using Xunit;

namespace VALNEVIK.ARLive.Services.Tests
{
    public class SmartBillsTests
    {
        /// <summary>
        /// Base address from which the expected thumbnail, download and content URIs are built.
        /// </summary>
        private const string TrinityUrl = "http://localhost/trinity/";

        private static ExecutionContext NewContext()
        {
            var context = RecordJournalTests.NewContext();
            context.Configuration.TrinityConfigurationSettings = new TrinityConfigurationSettings { TrinityApiDeveloperKey = "key", TrinityApiUrl = TrinityUrl };
            return context;
        }

        private static TrinityDocumentService Trinity(IExecutionContext context)
        {
            // Documents are kept per data file guid, and Value throws if the licence has none.
            return TrinityDocumentService.ForDataFile(context.Licence.DataFileGuid.Value);
        }

        private static Guid Bill(IExecutionContext context, DateTime? receivedAt = null, InTrayData data = null)
        {
            // Receive returns the new document's id as a string; the received time and in-tray
            // data are optional.
            return Guid.Parse(Trinity(context).Receive(new MetadataResponse { ReceivedAt = receivedAt, InTrayData = data }));
        }

        private static List<LinkedDocumentEntity> Rows(IExecutionContext context)
        {
            return context.Connection.Table<LinkedDocumentEntity>().ToList();
        }

        /// <summary>
        /// Without a lifecycle Guid the document stays unlinked, because the default is Guid.Empty.
        /// </summary>
        private static ILinkedDocumentContainer Container(Guid documentId, Guid lifecycleUid = default(Guid))
        {
            var container = ARLiveDynamicType<ILinkedDocumentContainer>.NewInstance();
            container.LinkedDocument = new LinkedDocumentEntity { DocumentId = documentId, BusinessEventLifecycleUid = lifecycleUid };
            return container;
        }

        [Fact]
        public void GetInTrayDocuments_SyncsTheFileWithTrinityBillsAndListsThem()
        {
            var context = NewContext();
            // Sets up three cases: this document has a row and is at the service, arrived is only
            // at the service, and gone only has a row.
            var known = Bill(context, data: new InTrayData
            {
                InvoiceNumber = "INV-1",
                TotalAmount = 110m,
                LineItems = new List<LineItem> { new LineItem { Description = "Paper", Amount = 100m, ItemId = "P1", Quantity = 2m } }
            });
            var arrived = Bill(context);
            var gone = Guid.NewGuid();
            context.Connection.Save(new LinkedDocumentEntity { DocumentId = known });
            context.Connection.Save(new LinkedDocumentEntity { DocumentId = gone });

            var response = new InTrayContainerService().GetInTrayDocuments(context);

            Assert.False(response.ErrorGettingDocumentMetadata);
            // The sync drops gone and adds arrived, so the in-tray lists exactly the documents the
            // service holds.
            Assert.Equal(new[] { known, arrived }.Select(g => g.ToString()).OrderBy(s => s), response.Documents.Select(d => d.DocumentId).OrderBy(s => s));
            var document = response.Documents.Single(d => d.DocumentId == known.ToString());
            Assert.Equal("INV-1", document.InTrayData.InvoiceNumber);
            // The line's ItemId comes back as ItemNumber, and UnitPrice is 0 because none was
            // supplied.
            Assert.Equal(("P1", 100m, 2m, 0m), document.InTrayData.LineItems.Select(l => (l.ItemNumber, l.Amount, l.Quantity, l.UnitPrice)).Single());
            Assert.StartsWith(TrinityUrl + "tenants/" + context.Licence.DataFileGuid, document.ThumbnailUri);
            Assert.Equal(new[] { arrived, known }.OrderBy(g => g), Rows(context).Select(r => r.DocumentId).OrderBy(g => g));

            // Counting reports the same 2 documents and adds no rows.
            Assert.Equal(2, new InTrayContainerService().GetInTrayDocumentsCount(context));
            Assert.Equal(2, Rows(context).Count);
        }

        [Fact]
        public void TrinityMetadataService_SetsTheErrorFlagWhenTrinityFails()
        {
            var context = NewContext();

            // One id the service knows and one it doesn't make the call fail, so the flag is set
            // and no partial list is returned.
            var response = new TrinityMetadataService().GetInTrayDocuments(context, new[] { Bill(context).ToString(), Guid.NewGuid().ToString() });

            Assert.True(response.ErrorGettingDocumentMetadata);
            Assert.Empty(response.Documents);
        }

        [Fact]
        public void MetadataQueryService_GetsDocumentMetadataAndDownloadUrl()
        {
            var context = NewContext();
            var id = Bill(context).ToString();
            var service = new MetadataQueryService();

            Assert.Equal("received", service.GetDocumentMetadata(context, new[] { id }).Documents.Single().Status);
            Assert.Equal(TrinityUrl + "tenants/" + context.Licence.DataFileGuid + "/documents/" + id + "/content", service.GetDownloadUrl(context, id));
        }

        [Fact]
        public void S3Upload_GivesASlotThenTheUploadedDocumentWhichReachesTheInTray()
        {
            var context = NewContext();

            // Beginning gives a slot whose key, passed back on ending with a file name, creates
            // the document.
            var slot = new BeginTrinityUploadQueryService().BeginS3Upload(context);
            var document = new EndTrinityUploadQueryService().EndS3DocumentUpload(context, slot.Key, "bill.pdf");

            Assert.Equal(slot.Key, slot.FormParameters["key"]);
            Assert.Equal("file", slot.FileFormFieldName);
            Assert.Equal(TrinityUrl + "tenants/" + context.Licence.DataFileGuid + "/documents/" + document.DocumentId + "/thumbnail", document.ThumbnailUri);
            Assert.Equal("received", document.Status);
            Assert.Equal(document.DocumentId, new InTrayContainerService().GetInTrayDocuments(context).Documents.Single().DocumentId);
        }

        [Fact]
        public void BeginS3Upload_WithoutDataFileThrowsInvalidDataFileGuid()
        {
            var context = NewContext();
            // A blank Licence carries no DataFileGuid, so the upload is refused with
            // InvalidDataFileGuid.
            context.Licence = new Licence();

            var exception = Assert.Throws<HuxleyApplicationException>(() => new BeginTrinityUploadQueryService().BeginS3Upload(context));

            Assert.Equal(ExceptionCodes.InvalidDataFileGuid, exception.Code);
        }

        [Fact]
        public void UniqueEmail_IsKeptForTheFileUntilRegenerated()
        {
            var context = NewContext();
            var service = new UniqueEmailQueryService();

            // The first call creates the address, later calls return the same one, and
            // regenerating replaces it for every later call.
            var first = service.GetUniqueEmail(context);
            Assert.Equal(first, service.GetUniqueEmail(context));
            var regenerated = service.RegenerateUniqueEmail(context);

            Assert.NotEqual(first, regenerated);
            Assert.Equal(regenerated, service.GetUniqueEmail(context));
        }

        [Fact]
        public void InsertLinkedDocument_RecordsEachDocumentOnceAndTheQueriesFindIt()
        {
            var context = NewContext();
            var unlinked = Guid.NewGuid();
            var linked = Guid.NewGuid();
            var lifecycleUid = Guid.NewGuid();
            var service = new InsertLinkedDocumentCommandService();

            service.ProcessContainer(Container(unlinked), context, false);
            service.ProcessContainer(Container(linked, lifecycleUid), context, false);
            // Inserting an already recorded document returns no validation errors and adds no row,
            // so the table keeps 2.
            Assert.Empty(service.ProcessContainer(Container(unlinked), context, false).ValidationResults);

            var queries = new LinkedDocumentQueryService();
            Assert.Equal(2, Rows(context).Count);
            Assert.Equal(unlinked, queries.GetUnlinkedDocuments(context).Single().DocumentId);
            // Only the document with a lifecycle counts as linked, and an hour before now falls
            // before its row's date while an hour after does not.
            Assert.Equal(linked, queries.GetLinkedDocumentsFromDate(context, DateTime.Now.AddHours(-1)).Single().DocumentId);
            Assert.Empty(queries.GetLinkedDocumentsFromDate(context, DateTime.Now.AddHours(1)));
            Assert.Equal(Rows(context).Single(r => r.DocumentId == unlinked).RecordId, queries.GetLinkedDocumentByDocumentId(context, unlinked).Id);
            Assert.Equal(linked, queries.GetLinkedDocumentByEventLifecycleUid(context, lifecycleUid).DocumentId);
        }

        [Fact]
        public void UpdateLinkedDocument_LinksTheDocumentSoItLeavesTheInTray()
        {
            var context = NewContext();
            var id = Bill(context);
            // Syncing first creates the row that the update command links.
            new InTrayContainerService().GetInTrayDocuments(context);
            var lifecycleUid = Guid.NewGuid();

            new UpdateLinkedDocumentCommandService().ProcessContainer(Container(id, lifecycleUid), context, false);

            Assert.Equal(lifecycleUid, Rows(context).Single().BusinessEventLifecycleUid);
            Assert.Equal("linked", Trinity(context).StatusOf(id.ToString()));
            // Once the document is linked, both the service and the sync leave it out of the
            // in-tray without adding a row.
            Assert.Empty(new InTrayContainerService().GetInTrayDocuments(context).Documents);
            Assert.Single(Rows(context));
        }

        [Fact]
        public void DeleteLinkedDocument_DeletesTheDocumentInTrinityAndTheFile()
        {
            var context = NewContext();
            var id = Bill(context);
            new InTrayContainerService().GetInTrayDocuments(context);

            var result = new DeleteLinkedDocumentCommandService().ProcessContainer(Container(id), context, false);

            Assert.Empty(result.ValidationResults);
            Assert.Empty(Rows(context));
            Assert.Equal("deleted", Trinity(context).StatusOf(id.ToString()));
        }

        [Fact]
        public void DeleteLinkedDocument_OfAnUnknownDocumentIsNotFound()
        {
            var context = NewContext();
            var service = new DeleteLinkedDocumentCommandService();

            // ValidateContainer and ProcessContainer must each report the one not-found error.
            foreach (var result in new[] { service.ValidateContainer(Container(Guid.NewGuid()), context), service.ProcessContainer(Container(Guid.NewGuid()), context, false) })
            {
                var error = Assert.Single(result.ValidationResults);
                Assert.Equal((Severity.Error, ValidationCodes.LinkedDocumentNotFound_6115), (error.Severity, error.Code));
            }
        }

        [Fact]
        public void RetrieveTrinityDocuments_RecordsTheBillsReceivedSinceTheLastRequest()
        {
            var context = NewContext();
            // The first bill arrives before the last request time, recorded arrives after it but
            // already has a row, and recent arrives after it with no row.
            Bill(context, new DateTime(2026, 1, 5));
            var recent = Bill(context, new DateTime(2026, 3, 5));
            var recorded = Bill(context, new DateTime(2026, 3, 6));
            context.Connection.Save(new LinkedDocumentEntity { DocumentId = recorded });
            // SmartBillsLastRequest sits between the first bill and the other two, so only later
            // receipts are fetched.
            context.Connection.Table<CompanySettingsEntity>().Single().SmartBillsLastRequest = new DateTime(2026, 3, 1);

            new RetrieveTrinityDocumentsCommandService().ProcessContainer(ARLiveDynamicType<ILinkedDocumentContainer>.NewInstance(), context, false);

            // Only recent is added, after the existing row, and recorded is not duplicated.
            Assert.Equal(new[] { recorded, recent }, Rows(context).Select(r => r.DocumentId));
        }

        /// <summary>
        /// The cash payment flagged as a system event and the purchase bill are never listed; a
        /// DateFrom after day 1 drops CP000001, and card 2 leaves only CP000001.
        /// </summary>
        [Theory]
        [InlineData(null, null, new[] { "CP000001", "CP000002" })]
        [InlineData("2026-12-02", null, new[] { "CP000002" })]
        [InlineData(null, 2, new[] { "CP000001" })]
        public void GetPaymentEvents_ListsTheCashPaymentsWithinTheFilter(string dateFrom, int? cardId, string[] expected)
        {
            var context = NewContext();
            // Saves an event with a credit line on account 2 and a debit line on account 13, each
            // for 10 times the day.
            void Event(byte type, string number, int day, int card, bool isSystem = false)
            {
                var saved = new BusinessEventEntity { Type = type, Description = number, DateOccurred = new DateTime(2026, 12, day), CardId = card, IsSystem = isSystem };
                context.Connection.Save(saved);
                context.Connection.Save(new BusinessEventLineEntity { BusinessEventId = saved.RecordId, AccountId = 2, Amount = 10m * day, IsCredit = true });
                context.Connection.Save(new BusinessEventLineEntity { BusinessEventId = saved.RecordId, AccountId = 13, Amount = 10m * day });
            }

            Event((byte)BusinessEventAction.CashPayment, "CP000001", 1, 2);
            Event((byte)BusinessEventAction.CashPayment, "CP000002", 3, 3);
            Event((byte)BusinessEventAction.CashPayment, "CP000003", 4, 2, true);
            Event((byte)BusinessEventType.PurchaseBill, "PB000001", 2, 2);
            var filter = ARLiveDynamicType<IGetPaymentEventsFilter>.NewInstance();
            // A null DateFrom puts no lower bound on the dates.
            filter.DateFrom = dateFrom == null ? (DateTime?)null : DateTime.Parse(dateFrom);
            filter.CardId = cardId;

            var payments = new PaymentQueryService().GetPaymentEvents(context, filter);

            Assert.Equal(expected, payments.Select(p => p.Description));
            // Amounts are 10 for the day 1 payment and 30 for day 3, one line's value rather than
            // the sum of both lines.
            Assert.Equal(expected.Select(n => n == "CP000001" ? 10m : 30m), payments.Select(p => p.Amount));
            var purchase = new PurchaseQueryService().GetPurchaseEvents(context, ARLiveDynamicType<IGetPurchaseEventsFilter>.NewInstance()).Single();
            // The bill on day 2 is listed by the purchase query for 20.
            Assert.Equal(("PB000001", 20m), (purchase.Description, purchase.Amount));
        }

        [Fact]
        public void PaymentAndPurchaseEvents_TotalTheLinesOfAPaymentAndABillSavedThroughTheirContainerServices()
        {
            var context = NewContext();
            // The base payment's lines add up to 500, since adding 34.70 must give 534.70.
            var payment = BankingTests.SpendMoney();
            payment.CashPaymentEvent.Lines.Add(new BusinessEventLine { AccountId = 15, Amount = 34.70m });
            new SpendMoneyContainerService().ProcessContainer(payment, context, false);
            var bill = ARLiveDynamicType<IPurchaseBillContainer>.NewInstance();
            bill.PurchaseEvent = new PurchaseEvent { IsNew = true, CardId = 3, DateOccurred = new DateTime(2026, 12, 3) };
            bill.PurchaseEvent.Lines.Add(new InvoiceLine { AccountId = 15, Amount = 575.50m });
            new PurchaseBillContainerService().ProcessContainer(bill, context, false);

            // A null filter is accepted, and each event's amount is the total of its lines.
            Assert.Equal(534.70m, new PaymentQueryService().GetPaymentEvents(context, null).Single().Amount);
            Assert.Equal(575.50m, new PurchaseQueryService().GetPurchaseEvents(context, null).Single().Amount);
        }
    }
}

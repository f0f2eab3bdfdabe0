/*
 * Tests of the sale and purchase bill container services, each run against a fresh company file
 * from RecordJournalTests.NewContext. Each test wraps an event in a dynamic container and calls
 * ProcessContainer or ValidateContainer. It then reads the tables back through the connection to
 * check the saved event and lines, the inventory pool's quantity on hand, and the next numbers of
 * identifier sequences 7 and 8. Where it matters, a test also checks that no transaction is left
 * open. Both reading helpers use Single, so they throw unless exactly one matching row exists.
 */
using System;
using System.Linq;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.Services;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using Xunit;

namespace VALNEVIK.ARLive.Services.Tests
{
    public class SalesAndPurchasesTests
    {
        // Sample company file: card 1 customer, card 3 supplier, account 11 sales, 15 office supplies, job 2,
        // item 1 an inventoried chair with 20 in stock; sales are numbered by sequence 7, bills by sequence 8.
        private const int Customer = 1;
        private const int Supplier = 3;
        private const int Sales = 11;
        private const int OfficeSupplies = 15;
        private const int Job = 2;
        private const int Chair = 1;

        /// <summary>
        /// Builds an unsaved sale (IsNew makes the services insert rather than update) with two
        /// credit lines on the sales account: a 300 job line and a chair line at 90 each, so two
        /// chairs give 180 and a total of 480.
        /// </summary>
        private static SaleEvent NewSale(decimal chairs)
        {
            var sale = new SaleEvent { IsNew = true, CardId = Customer, DateOccurred = new DateTime(2026, 12, 1) };
            sale.Lines.Add(new InvoiceLine { AccountId = Sales, Amount = 300m, IsCredit = true, JobId = Job });
            sale.Lines.Add(new InvoiceItemLine { AccountId = Sales, Amount = 90m * chairs, IsCredit = true, ItemId = Chair, Quantity = chairs });
            return sale;
        }

        /// <summary>
        /// Internal so other test classes can reuse it; the template flag sets
        /// IsInEditTemplateMode, which ValidateContainer rejects with NotSupportedException.
        /// </summary>
        internal static ISaleEventContainer SaleContainer(ISaleEvent sale, bool template = false)
        {
            var container = ARLiveDynamicType<ISaleEventContainer>.NewInstance();
            container.SaleEvent = sale;
            container.IsInEditTemplateMode = template;
            return container;
        }

        private static decimal ChairsInStock(API.ExecutionContext context)
        {
            return context.Connection.Table<InventoryPoolEntity>().Single(p => p.ItemId == Chair).QuantityOnHand;
        }

        private static int NextNumber(API.ExecutionContext context, int sequenceId)
        {
            return context.Connection.Table<IdentifierSequenceEntity>().Single(s => s.RecordId == sequenceId).NextNumber;
        }

        [Fact]
        public void SaleEvent_ProcessContainer_SavesNewSaleNumberedAndTakesItsItemsFromStock()
        {
            var context = RecordJournalTests.NewContext();

            var result = new SaleEventContainerService().ProcessContainer(SaleContainer(NewSale(2m)), context, false);

            // Single also proves the save wrote exactly one business event.
            var saved = context.Connection.Table<BusinessEventEntity>().Single();
            // The sale takes the first number of sequence 7, and the result echoes the saved row's
            // id, card and Uid.
            Assert.Equal((saved.RecordId, (int?)Customer, "00000001", saved.Uid), (result.SavedSaleId, result.SavedCardId, result.SavedEventId, result.SavedUid));
            Assert.NotEqual(Guid.Empty, result.SavedUid);
            var lines = context.Connection.Table<BusinessEventLineEntity>().OrderBy(l => l.LineNumber).ToList();
            // The job line carries no item and a zero quantity; the item line carries the chair
            // and its quantity of 2.
            Assert.Equal(new[] { ((int?)Job, (int?)null, 0m), (null, Chair, 2m) }, lines.Select(l => (l.JobId, l.ItemId, l.Quantity)));
            // 20 in stock minus the 2 sold leaves 18.
            Assert.Equal(18m, ChairsInStock(context));
            // Sequence 7 moves from 1 to 2, while sequence 8 stays at 1 because no bill was saved.
            Assert.Equal((2, 1), (NextNumber(context, 7), NextNumber(context, 8)));
            // The service must close its own transaction after committing.
            Assert.False(context.Connection.InTransaction);
        }

        [Fact]
        public void SaleEvent_ProcessContainer_UpdatesSavedSaleAgainstItsOriginal()
        {
            var context = RecordJournalTests.NewContext();
            var recorded = new SaleEventContainerService().ProcessContainer(SaleContainer(NewSale(2m)), context, false);
            // Reloading through the query repository gives a sale carrying the saved id, so the
            // second ProcessContainer updates it rather than inserting.
            var sale = new SaleQueryRepository().GetSaleEvent(context, recorded.SavedSaleId);
            // Index 0 is the job line, leaving only the chair line.
            sale.Lines.RemoveAt(0);
            ((InvoiceItemLine)sale.Lines.Single()).Quantity = 5m;

            var result = new SaleEventContainerService().ProcessContainer(SaleContainer(sale), context, false);

            Assert.Equal((recorded.SavedSaleId, "00000001", recorded.SavedUid), (result.SavedSaleId, result.SavedEventId, result.SavedUid));
            var line = Assert.Single(context.Connection.Table<BusinessEventLineEntity>());
            Assert.Equal(((int?)Chair, 5m), (line.ItemId, line.Quantity));
            // Stock is 15, not 13, so the update returns the 2 chairs of the original before
            // taking the 5 now on the sale.
            Assert.Equal(15m, ChairsInStock(context));
            // An update keeps its number and draws nothing from sequence 7.
            Assert.Equal(2, NextNumber(context, 7));
        }

        [Fact]
        public void SaleEvent_ProcessContainer_SkipsNumbersThatSavedSalesHave()
        {
            var context = RecordJournalTests.NewContext();
            var typed = NewSale(1m);
            // A typed Description is kept as the sale's number instead of one drawn from the
            // sequence.
            typed.Description = "00000002";
            new SaleEventContainerService().ProcessContainer(SaleContainer(typed), context, false);

            var first = new SaleEventContainerService().ProcessContainer(SaleContainer(NewSale(1m)), context, false);
            var second = new SaleEventContainerService().ProcessContainer(SaleContainer(NewSale(1m)), context, false);

            // The first automatic number is 00000001; the next candidate, 00000002, is already
            // taken, so the second sale gets 00000003 and the sequence ends at 4.
            Assert.Equal(("00000001", "00000003", 4), (first.SavedEventId, second.SavedEventId, NextNumber(context, 7)));
        }

        /// <summary>
        /// Each case puts one supplier number in the container, and the file's compliance region
        /// decides whether it lands in Abn or NzBusinessNumber.
        /// </summary>
        [Theory]
        [InlineData(ComplianceRegion.Australia, "53 004 085 616", null)]
        [InlineData(ComplianceRegion.NewZealand, null, "9429041234567")]
        public void PurchaseBill_ProcessContainer_SavesBillAndStoresSupplierNumberOfTheFileRegion(ComplianceRegion region, string abn, string nzbn)
        {
            var context = RecordJournalTests.NewContext();
            // The region is set on the single settings row before processing so the service reads
            // it.
            context.Connection.Table<CompanySettingsEntity>().Single().ComplianceRegion = region;
            var bill = new PurchaseEvent { IsNew = true, CardId = Supplier, DateOccurred = new DateTime(2026, 12, 3) };
            bill.Lines.Add(new InvoiceItemLine { AccountId = OfficeSupplies, Amount = 600m, ItemId = Chair, Quantity = 10m });
            var container = ARLiveDynamicType<IPurchaseBillContainer>.NewInstance();
            container.PurchaseEvent = bill;
            // OcrAbn carries whichever number the case supplies.
            container.OcrAbn = abn ?? nzbn;

            var result = new PurchaseBillContainerService().ProcessContainer(container, context, false);

            var saved = context.Connection.Table<BusinessEventEntity>().Single();
            Assert.Equal((saved.RecordId, (int?)Supplier, "00000001", saved.Uid.Value, saved.LifecycleUid.Value),
                (result.SavedPurchaseId, result.SavedCardId, result.SavedEventId, result.SavedUid, result.SavedLifecycleUid));
            var card = context.Connection.Table<CardEntity>().Single(c => c.RecordId == Supplier);
            Assert.Equal((abn, nzbn), (card.Abn, card.NzBusinessNumber));
            // The bill buys 10 chairs, so stock rises from 20 to 30.
            Assert.Equal(30m, ChairsInStock(context));
            // Bills draw from sequence 8, which moves to 2, while the sales sequence stays at 1.
            Assert.Equal((1, 2), (NextNumber(context, 7), NextNumber(context, 8)));
        }

        /// <summary>
        /// Each case must throw the expected type and leave no event, unchanged stock and no open
        /// transaction.
        /// </summary>
        [Theory]
        [InlineData("sale in template mode", typeof(NotSupportedException))]
        [InlineData("bill without its event", typeof(ArgumentException))]
        [InlineData("sale gone from the file", typeof(ArgumentException))]
        public void Jobs_RejectTemplatesAndMissingEventsAndWriteNothing(string @case, Type expected)
        {
            var context = RecordJournalTests.NewContext();
            var gone = NewSale(1m);
            // With IsNew false and an id that no saved event has, the update finds no original to
            // work against.
            gone.IsNew = false;
            gone.Id = 999;
            Action job = @case switch
            {
                "sale in template mode" => () => new SaleEventContainerService().ValidateContainer(SaleContainer(NewSale(1m), true), context),
                "bill without its event" => () => new PurchaseBillContainerService().ProcessContainer(ARLiveDynamicType<IPurchaseBillContainer>.NewInstance(), context, false),
                _ => () => new SaleEventContainerService().ProcessContainer(SaleContainer(gone), context, false)
            };

            Assert.Throws(expected, job);
            Assert.Empty(context.Connection.Table<BusinessEventEntity>());
            Assert.Equal(20m, ChairsInStock(context));
            Assert.False(context.Connection.InTransaction);
        }
    }
}

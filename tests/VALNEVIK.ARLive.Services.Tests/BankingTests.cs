/*
 * Tests the receive-money, spend-money and journal-delete container services, plus the ToLegacy
 * conversion of a journal transaction. ReceiveMoney and SpendMoney build one-line containers, and
 * a test may change them before processing. Processing writes BusinessEventEntity rows, which the
 * tests read back through context.Connection.Table to check generated numbers, ids, validation
 * codes and emitted events. Each test makes its own context, and its assertions expect no business
 * events before the first save. Order within a test matters, because later calls see the rows and
 * number sequences left by earlier ones.
 */
using System;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.Services.Extensions;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.EventEmitter;
using Xunit;

namespace VALNEVIK.ARLive.Services.Tests
{
    public class BankingTests
    {
        // Sample company file: account 2 cheque account (cheque numbers CHQ…), 11 sales, 13 rent; card 1 a customer, 4 a supplier; payment method 1 cash.
        private const int ChequeAccount = 2;
        private const int Sales = 11;
        private const int Rent = 13;

        /// <summary>
        /// Builds a new receipt of 110 credited to Sales, paid into the given account by the given
        /// card. The defaults give a receipt the tests expect to save cleanly. The validation
        /// theory swaps in 99 or null to break one rule at a time, and CompanySetupTests reuses
        /// this builder to put money into the cheque account.
        /// </summary>
        internal static IReceiveMoneyContainer ReceiveMoney(int? cardId = 1, int? accountId = ChequeAccount, int paymentMethodId = 1)
        {
            // IsNew true makes the service insert the receipt. The edit test reuses this builder
            // and then sets Id and clears IsNew to turn it into an update.
            var receipt = new CashReceiptEvent { IsNew = true, DateOccurred = new DateTime(2026, 12, 1), CardId = cardId, AccountId = accountId };
            receipt.PaymentBankingDetails = new PaymentBankingDetails { PaymentMethodId = paymentMethodId };
            receipt.Lines.Add(new BusinessEventLine { AccountId = Sales, Amount = 110m, IsCredit = true });
            var container = ARLiveDynamicType<IReceiveMoneyContainer>.NewInstance();
            container.CashReceiptEvent = receipt;
            return container;
        }

        /// <summary>
        /// Every call builds an identical payment of 500 from the cheque account to card 4, with
        /// the same date and amount. The duplicate-warning test depends on that sameness.
        /// </summary>
        internal static ISpendMoneyContainer SpendMoney()
        {
            var payment = new CashPaymentEvent { IsNew = true, DateOccurred = new DateTime(2026, 12, 3), CardId = 4, AccountId = ChequeAccount };
            // IsCredit is left false, so the rent line sits on the opposite side to the Sales line
            // of a receipt.
            payment.Lines.Add(new BusinessEventLine { AccountId = Rent, Amount = 500m });
            var container = ARLiveDynamicType<ISpendMoneyContainer>.NewInstance();
            container.CashPaymentEvent = payment;
            return container;
        }

        [Fact]
        public void ReceiveMoney_SavesReceiptNumberedAndEditsItAgainstTheSavedOriginal()
        {
            var context = RecordJournalTests.NewContext();

            var result = new ReceiveMoneyContainerService().ProcessContainer(ReceiveMoney(), context, false);

            Assert.Empty(result.ValidationResults);
            // The first receipt in the file is expected to take the first number of its sequence.
            Assert.Equal("CR000001", result.LastCreatedEventId);
            var saved = context.Connection.Table<BusinessEventEntity>().Single();
            // Compares a tuple so that one assert checks that the returned id, the header account
            // and the card all match the stored row.
            Assert.Equal((saved.RecordId, (int?)ChequeAccount, (int?)1), (result.UpdatedCashReceiptId.Value, saved.AccountId, saved.CardId));
            // Exactly one event is expected from one saved receipt; the edit that follows is not
            // counted here.
            Assert.Single(((RecordingEventEmitter)context.EventEmitter).Events);

            // The edit starts from a fresh receipt and is pointed at the saved row. Setting its Id
            // and clearing IsNew make the service treat it as a change, and copying the saved
            // Description keeps that field equal to the original.
            var edit = ReceiveMoney();
            var receipt = edit.CashReceiptEvent;
            (receipt.Id, receipt.IsNew, receipt.Description) = (saved.RecordId, false, saved.Description);
            // Doubling the line amount from 110 to 220 makes the update visible on the stored
            // line.
            receipt.Lines[0].Amount = 220m;
            var edited = new ReceiveMoneyContainerService().ProcessContainer(edit, context, false);

            Assert.Equal(saved.RecordId, edited.UpdatedCashReceiptId);
            // An unchanged Uid and a single line row show that the edit rewrote the existing event
            // rather than adding a second one.
            Assert.Equal(saved.Uid, context.Connection.Table<BusinessEventEntity>().Single().Uid);
            Assert.Equal(220m, context.Connection.Table<BusinessEventLineEntity>().Single().Amount);
        }

        [Fact]
        public void SpendMoney_SavesPaymentNumberedThenWarnsOfADuplicateWhichOnlyIgnoringWarningsSaves()
        {
            var context = RecordJournalTests.NewContext();

            var result = new SpendMoneyContainerService().ProcessContainer(SpendMoney(), context, false);

            // The first payment takes its number from the cheque account's CHQ sequence.
            Assert.Equal("CHQ00001", result.LastCreatedEventId);
            var saved = context.Connection.Table<BusinessEventEntity>().Single();
            // The returned id, Uid and lifecycle Uid must all match the one stored row.
            Assert.Equal((saved.RecordId, saved.Uid, saved.LifecycleUid), (result.UpdatedCashPaymentId.Value, result.UpdatedCashPaymentUid.Value, result.LifecycleUID.Value));

            // A second identical payment with ignoreWarnings false is expected to stop at a single
            // warning and write nothing.
            var blocked = new SpendMoneyContainerService().ProcessContainer(SpendMoney(), context, false);

            var warning = Assert.Single(blocked.ValidationResults);
            Assert.Equal((ValidationCodes.OperationWillCreateDuplicateTransactions, Severity.Warning), (warning.Code, warning.Severity));
            Assert.Single(context.Connection.Table<BusinessEventEntity>());
            // The same payment with ignoreWarnings true is saved and takes the next number,
            // CHQ00002. This shows that the refused attempt did not use up a number.
            Assert.Equal("CHQ00002", new SpendMoneyContainerService().ProcessContainer(SpendMoney(), context, true).LastCreatedEventId);
            Assert.Equal(2, context.Connection.Table<BusinessEventEntity>().Count());
        }

        /// <summary>
        /// Each row breaks one receipt rule: an unknown card 99, a missing account, or an unknown
        /// payment method 99. Only that rule's code is expected.
        /// </summary>
        [Theory]
        [InlineData(99, ChequeAccount, 1, ValidationCodes.CardNotFound)]
        [InlineData(1, null, 1, ValidationCodes.PropertyIsRequired)]
        [InlineData(1, ChequeAccount, 99, ValidationCodes.PaymentMethodNotFound)]
        public void ReceiveMoney_ValidateContainer_ReportsTheReceiptRuleThatIsBroken(int cardId, int? accountId, int paymentMethodId, ValidationCodes expected)
        {
            // ValidateContainer is called with a fresh context, so only the returned validation
            // results are checked and nothing is saved.
            var result = new ReceiveMoneyContainerService().ValidateContainer(ReceiveMoney(cardId, accountId, paymentMethodId), RecordJournalTests.NewContext());

            Assert.Equal(expected, Assert.Single(result.ValidationResults).Code);
        }

        [Fact]
        public void SpendMoney_EditOfAPaymentNoLongerSavedIsAnErrorAndWritesNothing()
        {
            var context = RecordJournalTests.NewContext();
            var container = SpendMoney();
            (container.CashPaymentEvent.Id, container.CashPaymentEvent.IsNew) = (42, false);

            var result = new SpendMoneyContainerService().ProcessContainer(container, context, false);

            Assert.Equal(ValidationCodes.CannotFindSelectedId, Assert.Single(result.ValidationResults).Code);
            Assert.Empty(context.Connection.Table<BusinessEventEntity>());
        }

        [Fact]
        public void RecordJournalDelete_DeletesRecordedJournalsWithTheirLines()
        {
            var context = RecordJournalTests.NewContext();
            // Saves three journals on days 1 to 3, each moving 5 between Rent and the cheque
            // account. Their ids are then split between a single Delete and a BulkDelete.
            var ids = new RecordJournalContainerService().ProcessContainer(new RecordJournalContainer
            {
                GeneralAccountingEventList = Enumerable.Range(1, 3)
                    .Select(day => RecordJournalTests.Journal(new DateTime(2026, 12, day), (Rent, 5m, false), (ChequeAccount, 5m, true)))
                    .ToList()
            }, context, false).RecordJournalIds.ToArray();

            // On success, both Delete and BulkDelete return an empty result list.
            Assert.Empty(new RecordJournalDeleteContainerService().Delete(context, ids[0], false));
            Assert.Empty(new RecordJournalDeleteContainerService().BulkDelete(context, ids.Skip(1).ToArray(), false));

            Assert.Empty(context.Connection.Table<BusinessEventEntity>());
            // The journals' lines are removed with their headers, so no orphan line rows remain.
            Assert.Empty(context.Connection.Table<BusinessEventLineEntity>());
            // Deleting an id that is already gone throws HuxleyValidationException carrying
            // CannotFindSelectedId, instead of returning that code.
            var exception = Assert.Throws<HuxleyValidationException>(() => new RecordJournalDeleteContainerService().Delete(context, ids[0], false));
            Assert.Equal(ValidationCodes.CannotFindSelectedId, exception.ValidationResults.Single().Code);
        }

        [Fact]
        public void RecordJournalDelete_RefusesAnEventThatIsNotAGeneralJournal()
        {
            var context = RecordJournalTests.NewContext();
            var receiptId = new ReceiveMoneyContainerService().ProcessContainer(ReceiveMoney(), context, false).UpdatedCashReceiptId.Value;

            // A receipt is not a general journal, so the journal delete returns
            // CannotDeleteNonGeneralJournal and the row stays.
            var results = new RecordJournalDeleteContainerService().Delete(context, receiptId, false);

            Assert.Equal(ValidationCodes.CannotDeleteNonGeneralJournal, Assert.Single(results).Code);
            Assert.Single(context.Connection.Table<BusinessEventEntity>());
        }

        [Fact]
        public void ToLegacy_CopiesTheJournalTransactionWithItsLines()
        {
            // The source journal is built from dynamic interface instances. ToLegacy is expected
            // to copy the event id and the lines in order, with account, amount, side and job. It
            // must also point each copied line's JournalParent at the new legacy transaction.
            var source = ARLiveDynamicType<VALNEVIK.ARLive.API.Entities.IJournalTransaction>.NewInstance();
            source.BusinessEventId = 7;
            foreach (var (account, amount) in new[] { (Rent, 500m), (ChequeAccount, 500m) })
            {
                var line = ARLiveDynamicType<VALNEVIK.ARLive.API.Entities.IJournalTransactionLine>.NewInstance();
                (line.AccountId, line.IsCredit, line.JobId) = (account, account == ChequeAccount, 2);
                // Amount is an object, so the number is set through its Value property.
                line.Amount.Value = amount;
                source.JournalLines.Add(line);
            }

            var legacy = source.ToLegacy();

            Assert.Equal(7, legacy.BusinessEventId);
            Assert.Equal(new[] { (Rent, 500m, false), (ChequeAccount, 500m, true) }, legacy.JournalLines.Select(l => (l.AccountId, l.Amount.Value, l.IsCredit)));
            Assert.All(legacy.JournalLines, l => Assert.Same(legacy, l.JournalParent));
            Assert.All(legacy.JournalLines, l => Assert.Equal(2, l.JobId));
        }
    }
}

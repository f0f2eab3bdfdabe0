/*
 * Tests the general journal container service on the sample company file. New journals are saved
 * with GJ numbers drawn from an identifier sequence and emitted as transaction events. Saved
 * journals are updated in place. Broken rules come back either as validation results or as thrown
 * exceptions, depending on the rule. NewContext is also the starting point for the pay run tests.
 */
using System;
using System.Linq;
using SD.LLBLGen.Pro.ORMSupportClasses;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.Services;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.EventEmitter;
using Xunit;

namespace VALNEVIK.ARLive.Services.Tests
{
    public class RecordJournalTests
    {
        // Sample company file accounts: 1 header 1-0000, 2 cheque account 1-1110, 13 rent 6-1000, 15 office supplies 6-3000.
        private const int ChequeAccount = 2;
        private const int Rent = 13;
        private const int OfficeSupplies = 15;

        /// <summary>
        /// Returns a fresh sample file on each call, with an emitter that keeps what it is sent so
        /// tests can inspect the events.
        /// </summary>
        internal static ExecutionContext NewContext()
        {
            return new ExecutionContext
            {
                Connection = CompanyFile.OpenSample(),
                EventEmitter = new RecordingEventEmitter(),
                Licence = new Licence { DataFileGuid = Guid.NewGuid() }
            };
        }

        /// <summary>
        /// Lines are (account, amount, credit) tuples. Balance is left to the caller, so unbalanced
        /// journals can be built too.
        /// </summary>
        internal static GeneralAccountingEvent Journal(DateTime date, params (int AccountId, decimal Amount, bool IsCredit)[] lines)
        {
            var journal = new GeneralAccountingEvent { IsNew = true, DateOccurred = date, Memo = "Test journal" };
            foreach (var line in lines)
            {
                journal.Lines.Add(new BusinessEventLine { AccountId = line.AccountId, Amount = line.Amount, IsCredit = line.IsCredit });
            }

            return journal;
        }

        [Fact]
        public void ProcessContainer_RecordsNewJournalsNumberedInOneTransactionAndEmitsThem()
        {
            var context = NewContext();
            var container = new RecordJournalContainer
            {
                GeneralAccountingEventList = new IGeneralAccountingEvent[]
                {
                    Journal(new DateTime(2026, 12, 1), (Rent, 500m, false), (ChequeAccount, 500m, true)),
                    Journal(new DateTime(2026, 12, 2), (OfficeSupplies, 80m, false), (Rent, 20m, false), (ChequeAccount, 100m, true))
                }
            };

            var result = new RecordJournalContainerService().ProcessContainer(container, context, false);

            Assert.Empty(result.ValidationResults);
            var ids = result.RecordJournalIds.ToList();
            Assert.Equal(2, ids.Count);
            var saved = context.Connection.Table<BusinessEventEntity>().Where(e => ids.Contains(e.RecordId)).OrderBy(e => e.RecordId).ToList();
            Assert.Equal(new[] { "GJ000001", "GJ000002" }, saved.Select(e => e.Description));
            // Five lines in all: two from the first journal and three from the second, whose 100
            // credit is split into 80 and 20 debits.
            Assert.Equal(5, context.Connection.Table<BusinessEventLineEntity>().Count(l => ids.Contains(l.BusinessEventId)));
            // Two numbers were taken, so the GJ sequence now stands at 3.
            Assert.Equal(3, context.Connection.Table<IdentifierSequenceEntity>().Single(s => s.Prefix == "GJ").NextNumber);
            // The single transaction is closed by the time the service returns.
            Assert.False(context.Connection.InTransaction);
            var events = ((RecordingEventEmitter)context.EventEmitter).Events;
            Assert.Equal(2, events.Count);
            // One transaction details event is emitted for each recorded journal.
            Assert.All(events, e => Assert.Equal(EventTypeConstants.TransactionDetailsEventType, e.EventType));
        }

        [Fact]
        public void ProcessContainer_UpdatesSavedJournalAndRejectsOneGoneFromTheFile()
        {
            var context = NewContext();
            var recorded = new RecordJournalContainerService().ProcessContainer(
                new RecordJournalContainer { GeneralAccountingEventList = new[] { Journal(new DateTime(2026, 12, 1), (Rent, 500m, false), (ChequeAccount, 500m, true)) } },
                context, false);
            var id = recorded.RecordJournalIds.Single();
            var journal = new VALNEVIK.ARLive.QueryRepository.Repositories.GeneralAccountingEventQueryRepository()
                .GetGeneralAccountingEventByEventIds(context, new[] { id })[id];
            // The rent line is dropped and an office supplies line of 500 is added without setting
            // IsCredit. The update is accepted under the same id.
            journal.Lines.RemoveAt(0);
            journal.Lines.Add(new BusinessEventLine { AccountId = OfficeSupplies, Amount = 500m });

            var updated = new RecordJournalContainerService().ProcessContainer(
                new RecordJournalContainer { GeneralAccountingEventList = new[] { journal } }, context, false);

            Assert.Equal(new[] { id }, updated.RecordJournalIds);
            var lines = context.Connection.Table<BusinessEventLineEntity>().Where(l => l.BusinessEventId == id).ToList();
            Assert.Equal(new[] { ChequeAccount, OfficeSupplies }, lines.Select(l => l.AccountId).OrderBy(a => a));
            // An update keeps the journal's original GJ number rather than drawing a new one.
            Assert.Equal("GJ000001", context.Connection.Table<BusinessEventEntity>().Single(e => e.RecordId == id).Description);

            var gone = Journal(new DateTime(2026, 12, 1), (Rent, 5m, false), (ChequeAccount, 5m, true));
            // Marked as saved, but with an id the file does not hold, so the service has to look
            // it up and fails.
            gone.IsNew = false;
            gone.Id = 999;
            var exception = Assert.Throws<HuxleyValidationException>(() => new RecordJournalContainerService().ProcessContainer(
                new RecordJournalContainer { GeneralAccountingEventList = new[] { gone } }, context, false));
            Assert.Equal(ValidationCodes.GeneralAccountingEventNotExistAtDBAnymore, exception.ValidationResults.Single().Code);
            // The failed call leaves no transaction open.
            Assert.False(context.Connection.InTransaction);
        }

        [Fact]
        public void ProcessContainer_ReturnsErrorForUnbalancedJournalAndWritesNothing()
        {
            var context = NewContext();
            var container = new RecordJournalContainer
            {
                GeneralAccountingEventList = new[] { Journal(new DateTime(2026, 12, 1), (Rent, 500m, false), (ChequeAccount, 450m, true)) }
            };

            // The 500 debit against a 450 credit comes back as an error result, not as a thrown
            // exception like the missing journal.
            var result = new RecordJournalContainerService().ProcessContainer(container, context, false);

            var error = Assert.Single(result.ValidationResults);
            Assert.Equal(ValidationCodes.GeneralJournalOutOfBalance, error.Code);
            Assert.Equal(Severity.Error, error.Severity);
            Assert.Empty(result.RecordJournalIds);
            // Nothing reaches the file or the emitter when the journal is out of balance.
            Assert.Empty(context.Connection.Table<BusinessEventEntity>());
            Assert.Empty(((RecordingEventEmitter)context.EventEmitter).Events);
        }

        [Theory]
        [InlineData(1, 2026, 12, 1, ValidationCodes.CannotUseHeaderAccount)]
        [InlineData(99, 2026, 12, 1, ValidationCodes.AccountNotFound)]
        [InlineData(Rent, 2025, 6, 30, ValidationCodes.DateInClosedFinancialYear)]
        public void ValidateContainer_ReportsTheJournalRuleThatIsBroken(int accountId, int year, int month, int day, ValidationCodes expected)
        {
            // Each row balances at 10 but breaks one rule: account 1 is a header, 99 does not
            // exist, and the last date falls in a closed financial year.
            var container = new RecordJournalContainer
            {
                GeneralAccountingEventList = new[] { Journal(new DateTime(year, month, day), (accountId, 10m, false), (ChequeAccount, 10m, true)) }
            };

            // Validates without recording. The single result names the broken rule.
            var result = new RecordJournalContainerService().ValidateContainer(container, NewContext());

            Assert.Equal(expected, Assert.Single(result.ValidationResults).Code);
        }
    }
}

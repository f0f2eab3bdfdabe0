/*
 * Exercises the pay super workflow from start to finish against an in-process CloudServicesServer
 * stub. Each test builds a context whose Live Super API URL points at the stub and usually records
 * a weekly pay run that leaves superannuation owing. It then drives the container services to pay,
 * reverse, register, authorise, refresh, sync and audit. RecordPays and PaySuper are internal
 * static so ValidationTests can reuse the same data. PaySuper reads the liabilities due, so it
 * only yields lines after RecordPays has run on the same context.
 */
using System;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.CloudServices.Stubs;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.RestClient;
using Xunit;

namespace VALNEVIK.ARLive.Services.Tests
{
    /// <summary>
    /// Putting the class in the collection named by FeatureFlagTests.FeatureFlagServiceUrl makes
    /// xUnit run these tests one after another with the other classes in that collection, not in
    /// parallel with them.
    /// </summary>
    [Collection(FeatureFlagTests.FeatureFlagServiceUrl)]
    public class SuperannuationTests : IDisposable
    {
        // The pays of the week to 4 December 2026 owe Jane Citizen (card 5) $150.00 and Tom Nguyen (card 6) $136.80 of
        // superannuation, credited to Superannuation Payable (account 17); pay super pays them from the cheque account (2).
        private const string Token = "signed-in-user";
        private const int Jane = 5;
        private const int Tom = 6;

        /// <summary>
        /// xUnit constructs the class once per test, so each test gets its own stub server. Its Url
        /// feeds LiveSuperApiUrl and the audit queue URL, and Dispose shuts it down.
        /// </summary>
        private readonly CloudServicesServer services = new CloudServicesServer();

        public void Dispose()
        {
            this.services.Dispose();
        }

        /// <summary>
        /// Builds on the journal tests' context and points the Live Super API at the stub. Passing
        /// withPays false leaves nothing owing, for tests that only sync, check service
        /// registration or save funds.
        /// </summary>
        private ExecutionContext NewContext(bool withPays = true)
        {
            var context = RecordJournalTests.NewContext();
            context.ApplicationVersion = "2027.1";
            context.Configuration.LiveSuperApiUrl = this.services.Url;
            if (withPays)
            {
                RecordPays(context);
            }

            return context;
        }

        /// <summary>Records the weekly pays to 4 December 2026, which owe the superannuation that pay super pays.</summary>
        internal static void RecordPays(ExecutionContext context)
        {
            // Runs the pay run in three service steps. It starts the run for the weekly payment
            // date across multiple employees, fetches the employee payment templates for the
            // started run, then executes the run with those templates. Each step takes the PayRun
            // returned by the start step.
            var start = ARLiveDynamicType<IStartPayRunContainer>.NewInstance();
            start.PayRunParameters = ARLiveDynamicType<IPayRunParameters>.NewInstance();
            (start.PayRunParameters.PaymentDate, start.PayRunParameters.PayFrequency) = (new DateTime(2026, 12, 4), PayFrequency.Weekly);
            start.PayRunParameters.Filter = ARLiveDynamicType<IPayRunFilter>.NewInstance();
            start.PayRunParameters.Filter.MultipleEmployees = true;
            var started = new StartPayRunContainerService().ProcessContainer(start, context, false);
            var templates = ARLiveDynamicType<IPayRunTemplateReferenceDataContainer>.NewInstance();
            (templates.ReferenceDataContainer, templates.PayRun) = (started.ReferenceDataContainer, started.PayRun);
            var execute = ARLiveDynamicType<IExecutePayRunContainer>.NewInstance();
            (execute.PayRun, execute.MultipleEmployees) = (started.PayRun, true);
            execute.EmployeePaymentTemplates = new PayRunTemplateContainerService().ProcessContainer(templates, context, false).EmployeePaymentTemplates.ToList();
            new ExecutePayRunContainerService().ProcessContainer(execute, context, false);
        }

        /// <summary>Pays the liabilities due, or reverses the saved pay super event.</summary>
        internal static IPaySuperannuationContainer PaySuper(ExecutionContext context, int? reversedId = null, int year = 2026, int accountId = 2)
        {
            var container = ARLiveDynamicType<IPaySuperannuationContainer>.NewInstance();
            container.AuthenticationToken = Token;
            var paySuper = container.PaySuperannuationEvent = ARLiveDynamicType<IPaySuperannuationEvent>.NewInstance();
            (paySuper.DateOccurred, paySuper.AccountId, paySuper.IsReversal, paySuper.ReversalBusinessEventId) = (new DateTime(year, 12, 10), accountId, reversedId.HasValue, reversedId);
            var service = new PaySuperannuationContainerService();
            // A reversal takes its lines from the saved event's summary, because the due list is
            // empty once paid. Either way, each line carries only the employee payment event line
            // id of a liability.
            foreach (var liability in reversedId.HasValue
                ? service.LoadSuperSummaryForId(context, reversedId.Value).PaySuperannuationSummaryList : service.LoadSuperSummary(context).PaySuperannuationSummaryList)
            {
                paySuper.Lines.Add(ARLiveDynamicType<IPaySuperannuationEventLine>.NewInstance());
                paySuper.Lines.Last().EmployeePaymentEventLineId = liability.EmployeePaymentEventLineId;
            }

            return container;
        }

        /// <summary>
        /// Registers the employees named by an event built from the liabilities due, so it needs
        /// pays recorded first.
        /// </summary>
        private static void Register(ExecutionContext context)
        {
            var container = ARLiveDynamicType<IRegisterEmployeesWithLiveSuperContainer>.NewInstance();
            (container.PaySuperannuationEvent, container.AuthenticationToken) = (PaySuper(context).PaySuperannuationEvent, Token);
            new RegisterEmployeesWithLiveSuperService().ProcessContainer(container, context, false);
        }

        [Fact]
        public void PaySuper_PaysTheLiabilitiesListedInOneEventWithItsJournalAndSendsThemToThePortalAsABatch()
        {
            var context = this.NewContext();
            var service = new PaySuperannuationContainerService();
            var summary = service.LoadSuperSummary(context);
            // Cards 5 and 6 each owe to account 17, in that order.
            Assert.Equal(new[] { (Jane, 17, 150m), (Tom, 17, 136.8m) }, summary.PaySuperannuationSummaryList.Select(s => (s.EmployeeId, s.AccountId, s.Amount)));
            // No event has been saved yet, so the first id is offered.
            Assert.Equal("PS000001", summary.NextEventId);

            var batch = service.ProcessContainer(PaySuper(context), context, false).BatchPayment;

            // The batch comes back ValidationFailed because no employee was registered with the
            // portal. The error lookup at the end names both cards.
            Assert.Equal(("PS000001", BatchPaymentStatusCode.ValidationFailed), (batch.PaySuperEventId, batch.BatchPaymentStatus.Code));
            // The journal debits each liability out of account 17 and credits their sum from the
            // cheque account: 150 + 136.8 = 286.8.
            Assert.Equal(new[] { (17, 150m, false), (17, 136.8m, false), (2, 286.8m, true) }, context.Connection.Table<BusinessEventLineEntity>()
                .Where(l => l.BusinessEventId == batch.PaySuperRecordId).Select(l => (l.AccountId, l.Amount, l.IsCredit)));
            // Paid liabilities drop out of the due list.
            Assert.Empty(service.LoadSuperSummary(context).PaySuperannuationSummaryList);
            var saved = service.LoadSuperSummaryForId(context, batch.PaySuperRecordId);
            // The saved event keeps both lines, links to the batch and stays financially editable,
            // and the next id moves on to PS000002.
            Assert.Equal(("PS000001", true, 2, batch.BatchPaymentId, "PS000002"), (saved.PaySuperannuationEvent.EventId, saved.PaySuperannuationEvent.IsFinanciallyEditable,
                saved.PaySuperannuationSummaryList.Count, saved.BatchPayment.BatchPaymentId, saved.NextEventId));
            var errors = ARLiveDynamicType<IGetBatchValidationContainer>.NewInstance();
            (errors.AuthenticationToken, errors.BatchPaymentId) = (Token, batch.BatchPaymentId);
            // The portal's validation errors arrive as an exception whose results carry each
            // unregistered card id as their first parameter.
            Assert.Equal(new object[] { Jane, Tom }, Assert.Throws<HuxleyValidationException>(() => service.GetSuperServiceBatchValidationError(errors, context))
                .ValidationResults.Select(r => r.Parameters[0]));
        }

        [Fact]
        public void Reversal_IsPreviewedRecordedAndReportedToThePortal()
        {
            var context = this.NewContext();
            var service = new PaySuperannuationContainerService();
            // Registers both cards before paying, unlike the first test.
            Register(context);
            var paid = service.ProcessContainer(PaySuper(context), context, false).BatchPayment;
            // Passing the paid record id builds the reversal from the saved event's lines. The
            // paid batch is attached to the reversal container.
            var reversal = PaySuper(context, paid.PaySuperRecordId);
            reversal.BatchPayment = paid;

            // The preview is taken before processing, so both describe the same reversal.
            var journal = service.PreviewJournals(reversal, context);
            service.ProcessContainer(reversal, context, false);

            // The reversal mirrors the payment: credits back to account 17 and a debit of 286.8 to
            // the cheque account.
            Assert.Equal(new[] { (17, 150m, true), (17, 136.8m, true), (2, 286.8m, false) }, journal.JournalLines.Select(l => (l.AccountId, l.Amount.Value, l.IsCredit)));
            // Both liabilities are due again.
            Assert.Equal(2, service.LoadSuperSummary(context).PaySuperannuationSummaryList.Count);
            // Exactly one portal event row exists, and it is marked ReversePaymentNotSent.
            Assert.Equal(BatchPaymentStatusCode.ReversePaymentNotSent, context.Connection.Table<SuperPortalEventInfoEntity>().Single().StatusCode);
        }

        [Theory]
        [InlineData(999, 2026, 2, ValidationCodes.PaySuperLiabilityNotFound)]
        [InlineData(0, 2026, 1, ValidationCodes.CannotUseHeaderAccount)]
        [InlineData(0, 2024, 2, ValidationCodes.DateInClosedFinancialYear)]
        public void PaySuper_IsRefusedForALiabilityNotDueAHeaderAccountOrClosedYear(int lineOffset, int year, int accountId, ValidationCodes code)
        {
            // Rows each break one rule. Offsetting the first line id by 999 points at no due
            // liability, account 1 is a header account, and 2024 dates the payment in a closed
            // financial year.
            var context = this.NewContext();
            var container = PaySuper(context, null, year, accountId);
            // An offset of 0 leaves the line pointing at a real liability.
            container.PaySuperannuationEvent.Lines[0].EmployeePaymentEventLineId += lineOffset;

            var result = new PaySuperannuationContainerService().ProcessContainer(container, context, false);

            Assert.Equal(code, Assert.Single(result.ValidationResults).Code);
            // A refused payment leaves no portal event row.
            Assert.Empty(context.Connection.Table<SuperPortalEventInfoEntity>());
        }

        [Fact]
        public void RegisterEmployees_RegistersThePaidEmployeesOnce()
        {
            var context = this.NewContext();

            Register(context);
            // The second call finds both cards already registered, so the table still holds only
            // the two rows.
            Register(context);

            Assert.Equal(new[] { "EMP000005", "EMP000006" }, context.Connection.Table<LiveCardRegistrationEntity>().Select(r => r.LiveSuperEmployeeId));
        }

        [Fact]
        public void ManagePayments_RefreshesTheBatchStatusFromThePortal()
        {
            var context = this.NewContext();
            var batch = new PaySuperannuationContainerService().ProcessContainer(PaySuper(context), context, false).BatchPayment;
            // Syncing registers each card after the batch was created. The refresh then reports
            // PendingApproval, not the ValidationFailed status first returned.
            new EmployeePaySuperSyncService().Sync(context, Jane, Token);
            new EmployeePaySuperSyncService().Sync(context, Tom, Token);
            var refresh = ARLiveDynamicType<IManagePaymentsContainer>.NewInstance();
            refresh.AuthenticationToken = Token;
            refresh.BatchPaymentIdsToRefresh.Add(batch.BatchPaymentId);

            var result = new ManagePaymentsContainerService().ProcessContainer(refresh, context, false);

            Assert.Equal(BatchPaymentStatusCode.PendingApproval, Assert.Single(result.RefreshedBatchPaymentStatus).BatchPaymentStatus.Code);
            // The manage payments list holds the single batch with the 150 + 136.8 total.
            Assert.Equal(("PS000001", 286.8m), new ManagePaymentsContainerService().LoadManagePayments(context).BatchPayments.Select(b => (b.PaySuperEventId, b.Amount)).Single());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AuthorisePayment_SendsABatchPendingApprovalOnly(bool registered)
        {
            var context = this.NewContext();
            if (registered)
            {
                Register(context);
            }

            var container = ARLiveDynamicType<IAuthorisePaymentContainer>.NewInstance();
            container.BatchPayment = new PaySuperannuationContainerService().ProcessContainer(PaySuper(context), context, false).BatchPayment;
            container.BatchPayment.CurrentAuthorisation = new BatchPaymentAuthorisation { AuthenticationToken = Token };
            // Deferred so the unregistered case can hand it to Assert.Throws.
            Func<IAuthorisePaymentContainerResult> authorise = () => new AuthorisePaymentContainerService().ProcessContainer(container, context, false);

            if (registered)
            {
                Assert.Equal(BatchPaymentStatusCode.Sent, authorise().BatchPayment.BatchPaymentStatus.Code);
            }
            else
            {
                // Without registration the stub answers 409, which surfaces as a
                // RestClientException.
                Assert.Equal(409, Assert.Throws<RestClientException>(authorise).StatusCode);
            }

            // Either way exactly one portal event row remains, and its status text records the
            // outcome.
            Assert.Equal(registered ? "Payment sent" : "Failed validation", context.Connection.Table<SuperPortalEventInfoEntity>().Single().Status);
        }

        [Theory]
        [InlineData(Jane, Token, true, EmployeeRegistrationSyncOutcome.Registered)]
        [InlineData(Jane, "", false, null)]
        [InlineData(1, Token, true, null)]
        public void Sync_RegistersAnUnregisteredEmployee(int cardId, string token, bool succeeded, EmployeeRegistrationSyncOutcome? outcome)
        {
            // Rows: card 5 with a token registers; an empty token fails with no outcome; card 1
            // succeeds but yields no outcome and no registration.
            var context = this.NewContext(false);

            var result = new EmployeePaySuperSyncService().Sync(context, cardId, token);

            Assert.Equal((succeeded, outcome), (result.Succeeded, result.Outcome));
            // A registration row exists exactly when an outcome was returned.
            Assert.Equal(outcome.HasValue, context.Connection.Table<LiveCardRegistrationEntity>().Any(r => r.CardId == cardId));
        }

        [Fact]
        public void LiveServicesRegistration_StoresAndReturnsThePortalsStatus()
        {
            var context = this.NewContext(false);
            new EmployeePaySuperSyncService().Sync(context, Jane, Token);
            var container = ARLiveDynamicType<ILiveServicesRegistrationContainer>.NewInstance();
            // Asks for the status of the super service after card 5 was synced.
            container.ServiceName = "Super";

            var result = new LiveServicesRegistrationContainerService().ProcessContainer(container, context, false);

            Assert.Equal((LiveSuperServiceRegisterStatus.Registered, LiveSuperServiceAvailabilityStatus.Available),
                (result.LiveServiceRegisterStatus.LiveSuperServiceRegisterStatus, result.SuperServiceAvailabilityStatus.LiveSuperServiceAvailabilityStatus));
        }

        [Theory]
        [InlineData(0, "Added")]
        [InlineData(1, "Modified")]
        [InlineData(2, null)]
        public void SuperannuationFund_IsSavedAndAudited(int id, string change)
        {
            var context = this.NewContext(false);
            (context.IsCloudCompanyFile, context.Licence.ProductProfile, context.Configuration.AuditNotificationQueueUrl) = (true, new ProductProfile(), this.services.Url + "auditnotifications");
            var container = ARLiveDynamicType<ISuperannuationFundContainer>.NewInstance();
            // Rows: id 0 is new and is added; id 1 modifies an existing fund; id 2 is refused with
            // validation results and no notification.
            container.SuperannuationFund = new SuperannuationFundEntity { IsNew = id == 0, RecordId = id, Name = "Coastal Super", Usi = "11222333444001" };

            var result = new SuperannuationFundContainerService().ProcessContainer(container, context, false);

            Assert.Equal(change, this.services.AuditNotificationQueue.Notifications(context.Licence.DataFileGuid.ToString()).Select(n => n.GetProperty("ChangeType").GetString()).SingleOrDefault());
            Assert.Equal(change == null, result.ValidationResults.Any());
            // A newly added fund is expected under record id 2.
            Assert.Equal(change != null, context.Connection.Table<SuperannuationFundEntity>().Any(f => f.Name == "Coastal Super" && f.RecordId == (id == 0 ? 2 : id)));
        }
    }
}

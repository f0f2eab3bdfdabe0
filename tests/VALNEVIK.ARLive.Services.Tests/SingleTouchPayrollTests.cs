/*
 * Tests of the pay run validation, Single Touch Payroll readiness and data validation, pay event
 * sending, uploading and declaration services. Each test builds its context with NewContext, which
 * points every Single Touch Payroll URL at a CloudServicesServer owned by the test instance. xUnit
 * creates a new instance per test and calls Dispose afterwards, so each test gets its own server.
 * The helpers follow the order the services need: PayRun starts and templates a pay run,
 * RecordPayRun executes it, SendPayEvent sends the recorded run, and Declaration builds the
 * declaration that DeclareStpPayRunContainerService checks against the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.Services.Container;
using VALNEVIK.CloudServices.Stubs;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using Xunit;

namespace VALNEVIK.ARLive.Services.Tests
{
    /// <summary>
    /// xUnit runs tests that share a collection name one after another, so these never run in
    /// parallel with FeatureFlagTests.
    /// </summary>
    [Collection(FeatureFlagTests.FeatureFlagServiceUrl)]
    public class SingleTouchPayrollTests : IDisposable
    {
        // Sample company file: Jane Citizen (card 5) has a tax file number, Tom Nguyen (card 6) has none; all payroll
        // categories have an ATO reporting category; the payer has a valid ABN and a contact.
        private const int Jane = 5;
        private const int Tom = 6;
        /// <summary>
        /// This token is registered with the server as the business's declaring token and is passed
        /// as AuthToken throughout; any other token fails authorisation.
        /// </summary>
        private const string Declarer = "token-of-the-owner";

        /// <summary>
        /// Each test instance starts its own server, and Dispose releases it.
        /// </summary>
        private readonly CloudServicesServer services = new CloudServicesServer();

        public void Dispose()
        {
            this.services.Dispose();
        }

        /// <summary>
        /// Sets a ProductProfile on the licence and routes all five payroll endpoints under the
        /// server's stp/ path, so no call leaves the test.
        /// </summary>
        private ExecutionContext NewContext()
        {
            var context = RecordJournalTests.NewContext();
            context.Licence.ProductProfile = new ProductProfile();
            var stp = this.services.Url + "stp/";
            context.Configuration.PayEventUrl = stp + "payevents";
            context.Configuration.PayEventUploaderUrl = stp + "uploader/payevents";
            context.Configuration.StpPayEventStatusUrl = stp + "businesses/";
            context.Configuration.StpReadinessCheckUrl = stp + "readinesscheck";
            context.Configuration.StpDataValidationUrl = stp + "datavalidation";
            return context;
        }

        // The weekly pay run of 4 December 2026, calculated: Jane 1,250.00 salary, Tom 38 hours.
        private static IExecutePayRunContainer PayRun(ExecutionContext context, int day = 4)
        {
            // The start container takes the payment date from the day argument; with
            // MultipleEmployees set, every employee is in the run.
            var start = ARLiveDynamicType<IStartPayRunContainer>.NewInstance();
            start.PayRunParameters = ARLiveDynamicType<IPayRunParameters>.NewInstance();
            start.PayRunParameters.PaymentDate = new DateTime(2026, 12, day);
            start.PayRunParameters.PayFrequency = PayFrequency.Weekly;
            start.PayRunParameters.Filter = ARLiveDynamicType<IPayRunFilter>.NewInstance();
            start.PayRunParameters.Filter.MultipleEmployees = true;
            // The start result supplies both the pay run and the reference data that the template
            // service needs next.
            var started = new StartPayRunContainerService().ProcessContainer(start, context, false);
            var templates = ARLiveDynamicType<IPayRunTemplateReferenceDataContainer>.NewInstance();
            templates.ReferenceDataContainer = started.ReferenceDataContainer;
            templates.PayRun = started.PayRun;
            var container = ARLiveDynamicType<IExecutePayRunContainer>.NewInstance();
            container.PayRun = started.PayRun;
            // ToList materialises the per-employee templates so tests can edit their lines before
            // executing.
            container.EmployeePaymentTemplates = new PayRunTemplateContainerService().ProcessContainer(templates, context, false).EmployeePaymentTemplates.ToList();
            // A fresh PayrunId is the key that later send, declare and server PayEvent lookups
            // use.
            container.PayrunId = Guid.NewGuid();
            container.IsStpRegistered = true;
            container.MultipleEmployees = true;
            // User 7 is later stored as the ProcessUser "7" on each pay event row.
            container.UserId = 7;
            container.AuthToken = Declarer;
            return container;
        }

        /// <summary>
        /// Executes the pay run, asserts that it passed validation, and returns its PayrunId.
        /// </summary>
        private static Guid RecordPayRun(ExecutionContext context, int day = 4)
        {
            var payRun = PayRun(context, day);
            Assert.Empty(new ExecutePayRunContainerService().ProcessContainer(payRun, context, false).ValidationResults);
            return payRun.PayrunId;
        }

        private static ISendPayEventContainerResult SendPayEvent(ExecutionContext context, Guid payrunId)
        {
            var container = ARLiveDynamicType<ISendPayEventContainer>.NewInstance();
            // The payment date matches the default day of PayRun, so this helper pairs with runs
            // recorded on that day.
            container.PaymentDate = new DateTime(2026, 12, 4);
            container.PayrunId = payrunId;
            container.UserId = 7;
            container.AuthToken = Declarer;
            return new SendPayEventContainerService().ProcessContainer(container, context, false);
        }

        /// <summary>
        /// The payrun id is nullable, and the declarer's name and role are fixed; only the id and
        /// token vary between tests.
        /// </summary>
        private static IDeclareStpPayRunContainer Declaration(Guid? payrunId, string authToken)
        {
            var container = ARLiveDynamicType<IDeclareStpPayRunContainer>.NewInstance();
            container.PayrunId = payrunId;
            container.AuthToken = authToken;
            container.DeclarerName = "Alex Morgan";
            container.UserRole = "Administrator";
            return container;
        }

        /// <summary>
        /// Card 6 has no tax file number. An empty property list runs every rule, naming NetPay
        /// runs only that rule, and an unknown employee with aggregate validation adds
        /// EmployeeNotInPayroll.
        /// </summary>
        [Theory]
        [InlineData(Tom, -5, false, null, new[] { ValidationCodes.EmployeeHasNoTaxFileNumber, ValidationCodes.NetPayIsNegative })]
        [InlineData(Tom, -5, false, "NetPay", new[] { ValidationCodes.NetPayIsNegative })]
        [InlineData(99, 10, true, null, new[] { ValidationCodes.EmployeeNotInPayroll, ValidationCodes.EmployeeHasNoTaxFileNumber })]
        public void PayRunValidation_ValidatesAnEmployeesPayByTheRulesOfItsValidator(int employeeId, decimal netPay, bool aggregate, string propertyName, ValidationCodes[] expected)
        {
            var template = ARLiveDynamicType<IEmployeePaymentTemplate>.NewInstance();
            template.EmployeeId = employeeId;
            template.NetPay = netPay;
            var container = ARLiveDynamicType<IPayRunValidationContainer>.NewInstance();
            container.Entity = template;
            container.ValidateAggregate = aggregate;
            // No property name becomes an empty list, which the validator treats as all
            // properties.
            container.PropertyNames = propertyName == null ? new List<string>() : new List<string> { propertyName };

            var result = new PayRunValidationContainerService().ValidateContainer(container, this.NewContext());

            Assert.Equal(expected, result.ValidationResults.Select(r => r.Code));
        }

        [Fact]
        public void PayRunValidation_ListsTheRulesOfAType()
        {
            var container = ARLiveDynamicType<IPayRunValidationRulesContainer>.NewInstance();
            container.ValidationRulesForType = typeof(IEmployeePaymentTemplate);

            var rules = new PayRunValidationContainerService().GetValidationRules(this.NewContext(), container);

            // The validator's rules come back in order: the tax file number rule on EmployeeId,
            // then the negative pay rule on NetPay.
            Assert.Equal(new[] { ("EmployeeId", ValidationCodes.EmployeeHasNoTaxFileNumber), ("NetPay", ValidationCodes.NetPayIsNegative) }, rules.Select(r => (r.PropertyName, r.Code)));
        }

        [Fact]
        public void ReadinessCheck_ReportsTheCategoriesAndEmployeesNotReadyGroupedByTheGateway()
        {
            var context = this.NewContext();
            // Clearing the reporting category of category 6 produces the category error, and the
            // filter restricts the category check to id 6.
            context.Connection.Table<PayrollCategoryEntity>().Single(c => c.RecordId == 6).AtoReportingCategory = null;
            var container = ARLiveDynamicType<ISingleTouchPayrollContainer>.NewInstance();
            container.SingleTouchPayrollReadinessCheckFilter = ARLiveDynamicType<ISingleTouchPayrollReadinessCheckFilter>.NewInstance();
            container.SingleTouchPayrollReadinessCheckFilter.PayrollCategoryIds = new[] { 6 };

            var result = new SingleTouchPayrollReadinessCheckContainerService().ProcessContainer(container, context, false);

            // Parameters[1] holds the group each result is reported under: the categories heading
            // or the employee's name.
            Assert.Equal(new[] { (ValidationCodes.StpAtoReportingCategoryMissing, "Union Fees", "Payroll categories"), (ValidationCodes.StpTaxFileNumberInvalid, "TaxFileNumber", "Tom Nguyen") },
                result.ValidationResults.Select(r => (r.Code, r.PropertyName, (string)r.Parameters[1])));
        }

        [Fact]
        public void DataValidation_SendsThePayRunBeforeItIsRecordedAndGroupsTheGatewaysErrors()
        {
            var context = this.NewContext();
            var payRun = PayRun(context);
            // Making the salary line of card 5 negative gives a negative year-to-date amount,
            // which the gateway reports for that employee.
            payRun.EmployeePaymentTemplates.Single(t => t.EmployeeId == Jane).Lines.First().Amount = -1250;

            var result = new SingleTouchPayrollDataValidationContainerService().ProcessContainer(payRun, context, false);

            Assert.Empty(result.BusinessErrors.Errors);
            Assert.Empty(result.PayrunErrors.Errors);
            Assert.Equal(new[] { ("Jane Citizen", "YearToDateAmountNegative"), ("Tom Nguyen", "TaxFileNumberInvalid") },
                result.EmployeeErrors.SelectMany(g => g.Errors.Select(e => (g.Name, e.ErrorCode))));
            // Data validation only sends the unrecorded run, so no pay event rows exist
            // afterwards.
            Assert.Empty(context.Connection.Table<EmployeePayEventEntity>());
        }

        [Fact]
        public void SendPayEvent_SendsTheRecordedPayRunAndReadsItsStatusBack()
        {
            var context = this.NewContext();
            // The business must be registered under the file's guid before the server accepts its
            // pay events.
            this.services.Stp.RegisterBusiness(context.Licence.DataFileGuid.Value, "Phase2", true, Declarer);
            var payrunId = RecordPayRun(context);

            Assert.Empty(SendPayEvent(context, payrunId).ValidationResults);

            var payEvent = this.services.Stp.PayEvent(context.Licence.DataFileGuid.Value, payrunId);
            // 1250 is the salary of card 5; 1140 is 38 hours for card 6, which works out to 30 an
            // hour.
            Assert.Equal(new[] { 1250m, 1140m }, payEvent["Payees"].AsArray().Select(p => (decimal)p["QualifyingEarnings"]));
            // After sending, every pay event row records user 7 and a process date.
            Assert.All(context.Connection.Table<EmployeePayEventEntity>(), e => Assert.Equal(("7", true), (e.ProcessUser, e.ProcessDate.HasValue)));
            var service = new SendPayEventContainerService();
            // The status lookup takes the business event id of a pay event row, not the PayrunId.
            var paymentId = context.Connection.Table<EmployeePayEventEntity>().First().BusinessEventId;
            Assert.Equal(StpPayRunStatus.Received, service.GetStpPayRunStatus(context, Declarer, paymentId).StpPayRunStatus);
            Assert.True(service.GetStpBusinessDetails(context, Declarer).IsStpPreviousBmsIdReady);
        }

        [Fact]
        public void SingleTouchPayroll_UploadsThePendingPayEvents()
        {
            var context = this.NewContext();
            var payrunId = RecordPayRun(context);
            var container = ARLiveDynamicType<ISingleTouchPayrollContainer>.NewInstance();
            container.AuthToken = Declarer;

            Assert.Empty(new SingleTouchPayrollContainerService().ProcessContainer(container, context, false).ValidationResults);

            Assert.Equal(2, this.services.Stp.PayEvent(context.Licence.DataFileGuid.Value, payrunId)["Payees"].AsArray().Count);
            Assert.All(context.Connection.Table<EmployeePayEventEntity>(), e => Assert.NotNull(e.ProcessDate));
        }

        [Fact]
        public void SingleTouchPayroll_UploadsEachPayRunWithTheYearToDateAmountsAsAtItsDate()
        {
            var context = this.NewContext();
            // Two runs are recorded a week apart before anything is uploaded.
            var first = RecordPayRun(context, 18);
            RecordPayRun(context, 25);
            var container = ARLiveDynamicType<ISingleTouchPayrollContainer>.NewInstance();
            container.AuthToken = Declarer;

            new SingleTouchPayrollContainerService().ProcessContainer(container, context, false);

            var payees = this.services.Stp.PayEvent(context.Licence.DataFileGuid.Value, first)["Payees"].AsArray();
            // The first run reports a year-to-date amount of 1250 for card 5, not 2500, so each
            // upload uses the amounts as at its own run, not the latest totals.
            Assert.Equal(1250m, (decimal)payees.Single(p => (int)p["EmployeeId"] == Jane)["YearToDate"]["1"]);
        }

        [Fact]
        public void DeclareStpPayRun_DeclaresTheSentPayRunWhichTheGatewayAccepts()
        {
            var context = this.NewContext();
            this.services.Stp.RegisterBusiness(context.Licence.DataFileGuid.Value, "Phase2", false, Declarer);
            // Giving card 6 a tax file number lets the gateway accept the run.
            context.Connection.Table<EmployeePayrollDetailEntity>().Single(d => d.EmployeeId == Tom).TaxFileNumber = "876543210";
            var payrunId = RecordPayRun(context);
            SendPayEvent(context, payrunId);

            var result = new DeclareStpPayRunContainerService().ProcessContainer(Declaration(payrunId, Declarer), context, false);

            Assert.Empty(result.ValidationResults);
            var paymentId = context.Connection.Table<EmployeePayEventEntity>().First().BusinessEventId;
            Assert.Equal(StpPayRunStatus.Accepted, new SendPayEventContainerService().GetStpPayRunStatus(context, Declarer, paymentId).StpPayRunStatus);
        }

        /// <summary>
        /// The unregistered case fails on registration; the other token fails on authorisation; a
        /// fresh PayrunId that was never sent fails the declaration itself.
        /// </summary>
        [Theory]
        [InlineData(false, Declarer, ValidationCodes.BusinessRegistrationNotFound)]
        [InlineData(true, "token-of-a-clerk", ValidationCodes.UserAuthorizationValidationFailed)]
        [InlineData(true, Declarer, ValidationCodes.StpPayRunDeclarationFailed)]
        public void DeclareStpPayRun_RefusesAnUnregisteredBusinessAnUnauthorisedUserOrAPayRunNotSent(bool registered, string authToken, ValidationCodes expected)
        {
            var context = this.NewContext();
            if (registered)
            {
                this.services.Stp.RegisterBusiness(context.Licence.DataFileGuid.Value, "Phase1", false, Declarer);
            }

            // Guid.NewGuid gives a run that the server has never received.
            var result = new DeclareStpPayRunContainerService().ProcessContainer(Declaration(Guid.NewGuid(), authToken), context, false);

            Assert.Equal(expected, Assert.Single(result.ValidationResults).Code);
        }
    }
}

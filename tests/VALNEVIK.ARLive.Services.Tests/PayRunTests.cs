/*
 * Drives the payroll container services over the sample company file from RecordJournalTests. They
 * initiate and start a weekly pay run, build payment templates from timesheets, execute the run
 * into pay events and journals, park it as a document, preview journals, and migrate the
 * superannuation guarantee rate. The services feed each other: the start result's reference data
 * and pay run go into the template container. The employee templates that container yields then go
 * to execution or to the parked document. Expected figures follow from the sample employees
 * described below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessOperations.Core;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.Core;
using Xunit;

namespace VALNEVIK.ARLive.Services.Tests
{
    /// <summary>
    /// Shares the feature flag collection, so xUnit never runs these tests in parallel with the
    /// test that changes the feature flag service URL setting.
    /// </summary>
    [Collection(FeatureFlagTests.FeatureFlagServiceUrl)]
    public class PayRunTests
    {
        // Sample company file: Jane Citizen (card 5) earns $65,000 a year, Tom Nguyen (card 6) $30 an hour (38 standard
        // hours, overtime at 1.5x), both weekly on scale 2 with 12% superannuation guarantee; Jane pays $10 union fees.
        // Tom's timesheets for the week to Friday 4 December 2026: 38 hours and 2 hours of overtime.
        private const int Jane = 5;
        private const int Tom = 6;
        /// <summary>
        /// Payroll category ids from the sample file: Overtime is Tom's overtime hourly line and
        /// Payg the tax line the templates compute.
        /// </summary>
        private const int Overtime = 3;
        private const int Payg = 5;
        /// <summary>
        /// The payment date every run here uses, unless a test passes its own.
        /// </summary>
        private static readonly DateTime PaymentDate = new DateTime(2026, 12, 4);

        /// <summary>
        /// With no employee id the filter covers every employee of the frequency. Given one,
        /// MultipleEmployees turns false and the run narrows to that employee.
        /// </summary>
        private static IStartPayRunContainer StartContainer(DateTime paymentDate, PayFrequency payFrequency, int? employeeId = null)
        {
            var container = ARLiveDynamicType<IStartPayRunContainer>.NewInstance();
            container.PayRunParameters = ARLiveDynamicType<IPayRunParameters>.NewInstance();
            container.PayRunParameters.PaymentDate = paymentDate;
            container.PayRunParameters.PayFrequency = payFrequency;
            container.PayRunParameters.Filter = ARLiveDynamicType<IPayRunFilter>.NewInstance();
            container.PayRunParameters.Filter.MultipleEmployees = employeeId == null;
            container.PayRunParameters.Filter.EmployeeId = employeeId;
            return container;
        }

        /// <summary>
        /// Starts a fresh weekly run on each call and wraps its reference data and pay run with the
        /// given timesheets. With null timesheets Tom gets only his 38 standard hours, as the 1140
        /// gross in the template test shows.
        /// </summary>
        private static IPayRunTemplateReferenceDataContainer Templates(API.ExecutionContext context, List<Huxley.API.Projections.IPayrollTimesheetSummaryProjection> timesheets)
        {
            var started = new StartPayRunContainerService().ProcessContainer(StartContainer(PaymentDate, PayFrequency.Weekly), context, false);
            var container = ARLiveDynamicType<IPayRunTemplateReferenceDataContainer>.NewInstance();
            container.ReferenceDataContainer = started.ReferenceDataContainer;
            container.PayRun = started.PayRun;
            container.UnprocessedTimesheets = timesheets;
            return container;
        }

        /// <summary>
        /// Single throws when an employee has no template or several, so each call also checks
        /// there is exactly one.
        /// </summary>
        private static IEmployeePaymentTemplate Of(IEnumerable<IEmployeePaymentTemplate> templates, int employeeId)
        {
            return templates.Single(t => t.EmployeeId == employeeId);
        }

        [Fact]
        public void InitiatePayRun_ListsTheEmployeesOfThePayFrequencyAndTheirTimesheets()
        {
            var context = RecordJournalTests.NewContext();

            var result = new InitiatePayRunContainerService().ProcessContainer(StartContainer(PaymentDate, PayFrequency.Weekly), context, false);

            Assert.Equal(PayrollSetupStatus.Equalize, result.PayrollSetupStatus);
            Assert.Equal(new[] { Jane, Tom }, result.PayRunParameters.EmployeeIds);
            // The pay period starts six days before the payment date, giving a seven-day week that
            // ends on it. Tom's hours come back per payroll category.
            Assert.Equal(new DateTime(2026, 11, 28), result.PayRunParameters.PayPeriodStart);
            Assert.Equal(new[] { (Tom, 2, 38m), (Tom, Overtime, 2m) }, result.PayrollTimesheetSummaries.Select(s => (s.EmployeeId, s.PayrollCategoryId, s.Hours)));
            Assert.Null(result.SavedPayRunDocumentParameters);
            // Nothing has been parked yet, so neither the result nor the status shows a saved
            // document.
            Assert.Null(new InitiatePayRunContainerService().GetPayRunStatus(context).SavedPayRunDocumentId);
        }

        [Fact]
        public void PayRun_FromStartToExecute_RecordsEachPayWithItsJournalRegistersAndPayEvent()
        {
            var context = RecordJournalTests.NewContext();
            var initiate = StartContainer(PaymentDate, PayFrequency.Weekly);
            // The initiation result's parameters replace the request's before timesheets are
            // loaded, so the load uses the resolved employees and period.
            initiate.PayRunParameters = new InitiatePayRunContainerService().ProcessContainer(initiate, context, false).PayRunParameters;
            var timesheets = new InitiatePayRunContainerService().LoadTimesheets(initiate, context, false).ToList();
            var templates = new PayRunTemplateContainerService().ProcessContainer(Templates(context, timesheets), context, false);

            // Jane: 65,000 / 52 = 1,250.00; PAYG 0.3227 * 1,250.99 - 180.0385 = 223.66 -> 224; super 150.00; net 1,250 - 224 - 10.
            // Tom: 38 * 30 + 2 * 45 = 1,230.00; PAYG 0.3227 * 1,230.99 - 180.0385 = 217.20 -> 217; super 12% of 1,140 = 136.80.
            Assert.Equal((1250m, 1016m), (Of(templates.EmployeePaymentTemplates, Jane).GrossPay, Of(templates.EmployeePaymentTemplates, Jane).NetPay));
            Assert.Equal((1230m, 1013m), (Of(templates.EmployeePaymentTemplates, Tom).GrossPay, Of(templates.EmployeePaymentTemplates, Tom).NetPay));
            Assert.False(templates.NeedCheckSGAmountForUnderEighteenEmployee);

            var container = ARLiveDynamicType<IExecutePayRunContainer>.NewInstance();
            // A fresh Templates call supplies the pay run. Only its PayRun is used here.
            container.PayRun = Templates(context, timesheets).PayRun;
            container.EmployeePaymentTemplates = templates.EmployeePaymentTemplates.ToList();
            container.PayrunId = Guid.NewGuid();
            container.IsStpRegistered = true;
            container.MultipleEmployees = true;
            // A cheque is recorded before the run, and the pay events continue its number sequence
            // with CHQ00002 and CHQ00003.
            var cheque = BankingTests.SpendMoney();
            cheque.CashPaymentEvent.Description = "CHQ00001"; // a hand-written cheque from the paying account, its number typed
            new SpendMoneyContainerService().ProcessContainer(cheque, context, false);
            var result = new ExecutePayRunContainerService().ProcessContainer(container, context, false);

            Assert.Empty(result.ValidationResults);
            // Tom is paid by cheque and Jane electronically. Each method covers one pay, and its
            // total is that employee's net pay.
            Assert.Equal(new[] { (PaymentMethodEmployee.Cheque, 1, 1013m), (PaymentMethodEmployee.Electronic, 1, 1016m) },
                result.PayRunSummary.OrderBy(s => s.PaymentMethod).Select(s => (s.PaymentMethod, s.TotalCount, s.TotalAmount)));
            // Skip(1) drops the spend money transaction, which was recorded first. That leaves the
            // two pays with Jane's first.
            var pays = context.Connection.Table<BusinessEventEntity>().Skip(1).ToList();
            Assert.Equal(new[] { "CHQ00002", "CHQ00003" }, pays.Select(p => p.Description));
            var janesJournal = context.Connection.Table<BusinessEventLineEntity>().Where(l => l.BusinessEventId == pays[0].RecordId)
                .Select(l => (l.AccountId, l.Amount, l.IsCredit));
            // Debits come first, then account 17 ahead of the other credits. Debits 1250 + 150
            // equal credits 150 + 224 + 10 + 1016 = 1400.
            Assert.Equal(new[] { (14, 1250m, false), (19, 150m, false), (17, 150m, true), (16, 224m, true), (18, 10m, true), (2, 1016m, true) },
                janesJournal.OrderBy(l => l.IsCredit).ThenByDescending(l => l.AccountId == 17));
            // Register rows are per payroll category, Jane's four then Tom's. Category 4 is 12% of
            // ordinary pay: 150 of 1250 and 136.8 of 1140. Tom's 90 of overtime on category 3
            // therefore adds no super.
            Assert.Equal(new[] { (1, 1250m), (4, 150m), (5, 224m), (6, 10m), (2, 1140m), (3, 90m), (4, 136.8m), (5, 217m) },
                context.Connection.Table<EmployeePayrollCategoryRegisterEntity>().Select(r => (r.PayrollCategoryId, r.Amount)));
            // Each pay gets one employee pay event linked to its business event, in the same
            // order.
            Assert.Equal(pays.Select(p => p.RecordId), context.Connection.Table<EmployeePayEventEntity>().Select(e => e.BusinessEventId));
            // Executing the run stores its frequency in the PayFreq company property.
            Assert.Equal("Weekly", context.Connection.Table<CompanyPropertyEntity>().Single(p => p.Name == "PayFreq").Value);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void StartPayRun_InTheNextPayrollYearMigratesTheSuperannuationGuaranteeRateOnce(bool enhancedCalculate)
        {
            var context = RecordJournalTests.NewContext();
            // Category 4's basis is lowered to 10, so a start in the next payroll year has a rate
            // to migrate. The migration raises it to 10.5.
            context.Connection.Table<PayrollCategoryEntity>().Single(c => c.RecordId == 4).CalculationBasis = 10m;
            // Both paths are checked. The enhanced calculation is filtered to Tom, while the
            // standard start covers every weekly employee.
            Func<DateTime, IStartPayRunContainerResult> start = date => enhancedCalculate
                ? new EnhancedPayrunCalculateContainerService().ProcessContainer(StartContainer(date, PayFrequency.Weekly, Tom), context, false)
                : new StartPayRunContainerService().ProcessContainer(StartContainer(date, PayFrequency.Weekly), context, false);

            var result = start(new DateTime(2027, 7, 9));

            Assert.True(result.MigratingSuperannuationGuaranteeInPayrun);
            // Keys are employee payroll detail ids: the run filtered to Tom loads only detail 2,
            // and the full run loads both.
            Assert.Equal(enhancedCalculate ? new[] { 2 } : new[] { 1, 2 }, result.ReferenceDataContainer.EmployeePayrollDetails.Keys);
            Assert.Equal(10.5m, result.ReferenceDataContainer.PayrollCategories[4].CalculationBasis);
            Assert.Equal(new DateTime(2027, 7, 3), result.PayRun.PayPeriodStart);
            Assert.Equal("True", context.Connection.Table<CompanyPropertyEntity>().Single(p => p.Name == "MigratingSuperannuationGuarantee2022").Value);

            // The next week's pay run does not migrate again: a rate set back in between stays.
            context.Connection.Table<PayrollCategoryEntity>().Single(c => c.RecordId == 4).CalculationBasis = 10m;
            var second = start(new DateTime(2027, 7, 16));
            Assert.False(second.MigratingSuperannuationGuaranteeInPayrun);
            Assert.Equal(10m, second.ReferenceDataContainer.PayrollCategories[4].CalculationBasis);
        }

        [Theory]
        [InlineData(PayFrequency.Monthly, null)]
        [InlineData(PayFrequency.Weekly, 99)]
        public void StartPayRun_ReportsAPayRunWithNoEmployees(PayFrequency payFrequency, int? employeeId)
        {
            // ValidateContainer reports rather than throws. Monthly finds no monthly employees in
            // the sample file, and Weekly with id 99 matches nobody.
            var result = new StartPayRunContainerService().ValidateContainer(StartContainer(PaymentDate, payFrequency, employeeId), RecordJournalTests.NewContext());

            Assert.Equal(ValidationCodes.PayRunHasNoEmployees, Assert.Single(result.ValidationResults).Code);
        }

        [Fact]
        public void PayRunTemplate_EditingHoursOrAmountRecalculatesTheOtherLines()
        {
            var context = RecordJournalTests.NewContext();
            var service = new PayRunTemplateContainerService();
            var container = Templates(context, null);
            // With only 38 ordinary hours Tom grosses 1140. PAYG is 0.3227 * 1140.99 - 180.0385 =
            // 188.16, which rounds to 188, so net is 952.
            var tom = Of(service.ProcessContainer(container, context, false).EmployeePaymentTemplates, Tom);
            var overtime = (IEmployeePaymentTemplateHourlyLine)tom.Lines.Single(l => l.PayrollCategoryId == Overtime);
            Assert.Equal((1140m, 952m), (tom.GrossPay, tom.NetPay));

            overtime.Hours = 2;
            // CalculateHours prices the edited hourly line at 2 * 45 = 90 and recomputes tax.
            // Gross becomes 1230, PAYG 217 and net 1013.
            service.CalculateHours(container, tom, overtime);
            Assert.Equal((90m, 1230m, 1013m), (overtime.Amount, tom.GrossPay, tom.NetPay));

            var payg = tom.Lines.Single(l => l.PayrollCategoryId == Payg);
            payg.Amount = 300;
            // CalculateAmount keeps the typed 300 instead of recomputing PAYG, so net falls to
            // 1230 - 300 = 930.
            service.CalculateAmount(container, tom, payg);
            Assert.Equal((300m, 930m), (payg.Amount, tom.NetPay));

            // RecalculateHours sets the overtime hours to 0 and recomputes every line, the manual
            // PAYG included. PAYG goes back to 188 and net to 952.
            service.RecalculateHours(container, tom, overtime);
            Assert.Equal((0m, 188m, 952m), (overtime.Hours, payg.Amount, tom.NetPay));
        }

        [Fact]
        public void PayRunDocument_IsParkedReloadedAndDiscarded()
        {
            var context = RecordJournalTests.NewContext();
            var templates = Templates(context, null);
            var document = ARLiveDynamicType<IPayRunContainer>.NewInstance();
            document.PayRunParameters = StartContainer(PaymentDate, PayFrequency.Weekly).PayRunParameters;
            document.PayRun = templates.PayRun;
            document.ReferenceDataContainer = templates.ReferenceDataContainer;
            document.EmployeePaymentTemplates = new PayRunTemplateContainerService().ProcessContainer(templates, context, false).EmployeePaymentTemplates.ToList();
            var service = new PayRunDocumentContainerService();

            // The document is parked twice in a row, so saving over an already parked run is
            // covered too.
            service.ProcessContainer(document, context, false);
            service.ProcessContainer(document, context, false);

            Assert.NotNull(new InitiatePayRunContainerService().GetPayRunStatus(context).SavedPayRunDocumentId);
            var loaded = service.LoadPayRunDocument(context);
            Assert.Equal(PaymentDate, loaded.PayRun.PaymentDate);
            var tom = Of(loaded.EmployeePaymentTemplates, Tom);
            Assert.Equal(952m, tom.NetPay);
            Assert.Equal(30m, ((IEmployeePaymentTemplateHourlyLine)tom.Lines.First()).Rate);
            Assert.Equal(PaymentDate, new InitiatePayRunContainerService().ProcessContainer(StartContainer(PaymentDate, PayFrequency.Weekly), context, false)
                .SavedPayRunDocumentParameters.PaymentDate);

            // Deleting clears the saved document id from the pay run status.
            service.DeletePayRunDocument(context);
            Assert.Null(new InitiatePayRunContainerService().GetPayRunStatus(context).SavedPayRunDocumentId);
        }

        [Fact]
        public void PreviewJournals_ShowsThePaysJournalWithoutRecordingIt()
        {
            var context = RecordJournalTests.NewContext();
            var templates = Templates(context, null);
            var container = ARLiveDynamicType<IPayEmployeeTemplateContainer>.NewInstance();
            container.PayRun = templates.PayRun;
            container.EmployeePaymentTemplate = Of(new PayRunTemplateContainerService().ProcessContainer(templates, context, false).EmployeePaymentTemplates, Tom);
            // The preview runs through a business operation tree built with both the default and
            // the payroll operations.
            var tree = new Tree<IBusinessOperation>(new RootBusinessOperation()).InitializeDefaultOperationTree(context).InitializeDefaultPayrollOperationTree(context);

            var journal = new ExecutePayRunContainerService().PreviewJournals(container, tree, false);

            // Tom's journal balances at 1276.8: 1140 + 136.8 in debits against 136.8 + 188 + 952
            // in credits. Unlike Jane's, it has no union fee line.
            Assert.Equal(new[] { (14, 1140m, false), (19, 136.8m, false), (17, 136.8m, true), (16, 188m, true), (2, 952m, true) },
                journal.JournalLines.Select(l => (l.AccountId, l.Amount.Value, l.IsCredit)));
            // No business event is stored, so previewing leaves the file unchanged.
            Assert.Empty(context.Connection.Table<BusinessEventEntity>());
        }

        [Fact]
        public void AddPayrollCategories_AddsOnlyTheCategoriesTheEmployeeIsNotPaidWith()
        {
            var context = RecordJournalTests.NewContext();

            // Category 6 is asked for twice, yet the detail ends with each of categories 2 to 6
            // exactly once.
            new ExecutePayRunContainerService().AddPayrollCategories(context, 2, new[] { 3, 6, 6 });

            Assert.Equal(new[] { 2, 3, 4, 5, 6 }, context.Connection.Table<EmployeePayrollDetailLineEntity>()
                .Where(l => l.EmployeePayrollDetailId == 2).Select(l => l.PayrollCategoryId).OrderBy(c => c));
        }
    }
}

/*
 * Builds an employee payment event from a pay template, queues the inserts together with the
 * company properties that the next pay run reads back, and copies any general accounting event's
 * lines into a journal transaction. GetNewItem walks the template's non-zero lines by category
 * type and hands each to AddLines, which splits it across the line's job allocations and appends
 * the event lines. The net pay line is appended last. ProcessEmployeePayments only adds operations
 * to the tree it is given and returns that same tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API.Entities;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Extensions;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.BusinessLayer.Entities;
using VALNEVIK.Huxley.Services.API.Events;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    /// <summary>Turns employees' pay templates into employee payments, whose lines are the pay's journal, and records them.</summary>
    public class EmployeePaymentEventService
    {
        /// <summary>
        /// The payment of a template: wages debited to their expense accounts, tax and deductions credited to their
        /// payable accounts, superannuation debited to its expense and credited to its payable account, and the net pay
        /// credited to the bank account it is paid from. A line shared between jobs is split by their percentages.
        /// </summary>
        public ISAPIEmployeePaymentEvent GetNewItem(Tree<IBusinessOperation> tree, IPayRun payRun, IEmployeePaymentTemplate template)
        {
            // Every template line's PayrollCategoryId must be a key of this lookup; the category's
            // type decides the accounts and whether the line changes net pay.
            var categories = tree.GetPayrollCategories();
            var payment = new EmployeePaymentEvent
            {
                IsNew = true,
                DateOccurred = payRun.PaymentDate,
                Memo = template.Memo,
                CardId = template.EmployeeId,
                AccountId = template.AccountId,
                EmployeePaymentMethod = (byte)template.PaymentMethod
            };

            // Net pay keeps the journal balanced: wages 1000, tax 200 and super 110 give net pay
            // 800, debits 1000 + 110 = 1110 and credits 200 + 110 + 800 = 1110.
            var netPay = 0m;
            // Lines with a zero amount produce no event lines; all other amounts, negative ones
            // included, go through.
            foreach (var line in template.Lines.Where(l => l.Amount != 0))
            {
                var category = categories[line.PayrollCategoryId];
                // Only hourly lines carry hours; for every other line the cast yields null.
                var hours = (line as IEmployeePaymentTemplateHourlyLine)?.Hours;
                switch (category.Type)
                {
                    case PayrollCategoryType.Wages:
                        AddLines(payment, line, category.ExpenseAccountId, false, hours);
                        netPay += line.Amount;
                        break;
                    // Superannuation is added twice, as expense and as payable, so it gives an
                    // equal debit and credit and leaves net pay unchanged.
                    case PayrollCategoryType.Superannuation:
                        AddLines(payment, line, category.ExpenseAccountId, false, null);
                        AddLines(payment, line, category.PayableAccountId, true, null);
                        break;
                    // Tax, deductions and any other category type are credited to the payable
                    // account and reduce net pay.
                    default:
                        AddLines(payment, line, category.PayableAccountId, true, null);
                        netPay -= line.Amount;
                        break;
                }
            }

            payment.CachedAmount = netPay;
            // The balancing credit goes to the template's pay-from account with no job, after all
            // category lines.
            payment.Lines.Add(new BusinessEventLine { AccountId = template.AccountId, Amount = netPay, IsCredit = true, Memo = template.Memo });
            return payment;
        }

        /// <summary>Adds the payments to the tree, and keeps the pay frequency and employee choice for the next pay run.</summary>
        public Tree<IBusinessOperation> ProcessEmployeePayments(Tree<IBusinessOperation> tree, List<ISAPIEmployeePaymentEvent> employeePaymentEvents,
            PayFrequency paymentFrequency, bool multipleEmployees)
        {
            // Operations go in list order. The two property values are the enum name and "True" or
            // "False", the strings PayRunService parses back when it defaults a later run's
            // frequency and filter.
            employeePaymentEvents.ForEach(e => tree.AddChild(new InsertBusinessOperation<ISAPIEmployeePaymentEvent>(e)));
            tree.AddChild(new CompanyPropertyUpdateBusinessOperation(KnownCompanyProperty.PayFrequency.GetEnumDescription(), paymentFrequency.ToString()));
            tree.AddChild(new CompanyPropertyUpdateBusinessOperation(KnownCompanyProperty.MultipleEmployees.GetEnumDescription(), multipleEmployees.ToString()));
            return tree;
        }

        /// <summary>
        /// Copies the event's id and date, and each line's account, memo, job, amount and side,
        /// into a new journal transaction in line order; the pay super recap also uses it on an
        /// event that is built but not saved.
        /// </summary>
        public VALNEVIK.ARLive.API.Entities.IJournalTransaction GetJournalTransaction(Tree<IBusinessOperation> tree, Huxley.API.Entities.IGeneralAccountingEvent employeePaymentEvent)
        {
            var journal = ARLiveDynamicType<VALNEVIK.ARLive.API.Entities.IJournalTransaction>.NewInstance();
            journal.BusinessEventId = employeePaymentEvent.Id;
            journal.DateOccurred = employeePaymentEvent.DateOccurred;
            foreach (var line in employeePaymentEvent.Lines)
            {
                var journalLine = ARLiveDynamicType<IJournalTransactionLine>.NewInstance();
                journalLine.AccountId = line.AccountId;
                journalLine.Description = line.Memo;
                journalLine.JobId = line.JobId;
                journalLine.Amount.Value = line.Amount;
                journalLine.IsCredit = line.IsCredit;
                journal.JournalLines.Add(journalLine);
            }

            return journal;
        }

        private static void AddLines(EmployeePaymentEvent payment, IEmployeePaymentTemplateFinancialLine line, int? accountId, bool isCredit, decimal? hours)
        {
            // Without allocations a list holding one null is used, so the line is added once with
            // no job.
            var allocations = line.JobAllocationList.Count > 0 ? line.JobAllocationList : new List<IJobAllocation> { null };
            var remaining = line.Amount;
            for (var i = 0; i < allocations.Count; i++)
            {
                // Each job but the last gets its rounded percentage and the last takes what is
                // left, so the parts always add up to the line amount. For example, 10.01 split
                // 50/50 gives 5.01 (5.005 rounded away from zero) and 5.00. The last job's own
                // percentage is never read.
                var amount = i == allocations.Count - 1 ? remaining : Math.Round(line.Amount * allocations[i].Percent / 100, 2, MidpointRounding.AwayFromZero);
                remaining -= amount;
                // Hours go only on the first split line, so they are not repeated per job. A null
                // account id becomes 0, and each line takes the payment's memo.
                payment.Lines.Add(new BusinessEventLine
                {
                    AccountId = accountId.GetValueOrDefault(),
                    Amount = amount,
                    IsCredit = isCredit,
                    JobId = allocations[i]?.JobId,
                    PayrollCategoryId = line.PayrollCategoryId,
                    Hours = i == 0 ? hours : null,
                    Memo = payment.Memo
                });
            }
        }
    }
}

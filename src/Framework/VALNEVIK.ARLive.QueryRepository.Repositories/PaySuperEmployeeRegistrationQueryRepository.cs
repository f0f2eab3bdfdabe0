/*
 * Builds employee projections for the super portal from cards of the employee type. Each employee
 * is joined to its payroll detail for a date of birth and to its live card registration. GetAll
 * produces the map keyed by card id, and both other methods start from it. One picks a single
 * card; the other maps pay lines to the employee whose pay event owns them.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    /// <summary>Employees as the super portal registers them: name, date of birth and the file's record of their registration.</summary>
    public class PaySuperEmployeeRegistrationQueryRepository
    {
        /// <summary>The employee of the card; null when the card is not an employee's.</summary>
        public IPaySuperEmployeeRegistrationProjection GetEmployeeRegistrationByCardId(IExecutionContext executionContext, int cardId)
        {
            // GetAll builds every employee just to answer for one card, so the cost grows with the
            // number of employees.
            return this.GetAll(executionContext).TryGetValue(cardId, out var employee) ? employee : null;
        }

        /// <summary>The employee paid by each of the pays' lines, by line.</summary>
        public IDictionary<int, IPaySuperEmployeeProjection> GetEmployeeDetailsForPaySuper(IExecutionContext executionContext, int[] employeePaymentLineIds)
        {
            var employees = this.GetAll(executionContext);
            // Loads every business event so each line can find its pay and that pay's card.
            var pays = executionContext.Connection.Table<BusinessEventEntity>().ToDictionary(e => e.RecordId);
            // A pay with no card falls back to card id 0 through GetValueOrDefault, so its lines
            // are dropped unless an employee has id 0. This is why CardId.Value in the selector is
            // reached only for lines that passed the filter. A line whose event id is not in the
            // events map makes the indexer throw KeyNotFoundException.
            return executionContext.Connection.Table<BusinessEventLineEntity>()
                .Where(l => employeePaymentLineIds.Contains(l.RecordId) && employees.ContainsKey(pays[l.BusinessEventId].CardId.GetValueOrDefault()))
                .ToDictionary(l => l.RecordId, l => employees[pays[l.BusinessEventId].CardId.Value]);
        }

        /// <summary>The employees, by card.</summary>
        public IDictionary<int, IPaySuperEmployeeProjection> GetAll(IExecutionContext executionContext)
        {
            // Details and registrations are read once into lists and searched per employee, so an
            // employee with several rows gets the first one.
            var details = executionContext.Connection.Table<EmployeePayrollDetailEntity>().ToList();
            var registrations = executionContext.Connection.Table<LiveCardRegistrationEntity>().ToList();
            return executionContext.Connection.Table<CardEntity>().Where(c => c.CardType == CardType.Employee).ToDictionary(c => c.RecordId, c =>
            {
                var employee = ARLiveDynamicType<IPaySuperEmployeeProjection>.NewInstance();
                employee.CardId = c.RecordId;
                employee.Name = c.Name;
                // Null when the employee has no payroll detail row.
                employee.DateOfBirth = details.FirstOrDefault(d => d.EmployeeId == c.RecordId)?.DateOfBirth;
                // Null when the card has no registration row.
                employee.LiveCardRegistrationProjection = registrations.FirstOrDefault(r => r.CardId == c.RecordId);
                return employee;
            });
        }
    }
}

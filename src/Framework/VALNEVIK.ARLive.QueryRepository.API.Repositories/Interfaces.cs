/*
 * Declares the read-side query contracts for company, payroll, tax table and linked document data.
 * Every method takes an IExecutionContext first; the repositories in this document read their rows
 * through its Connection. Most methods return either one projection or a dictionary keyed by an
 * int id, so callers look rows up by key instead of scanning. CompanySettingsQueryRepository and
 * PaymentSummaryCompanyContactDetailsQueryRepository implement two of these contracts.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.ARLive.QueryRepository.API.Repositories
{
    public interface ILinkedDocumentQueryRepository
    {
        IList<ILinkedDocument> GetUnlinkedDocuments(IExecutionContext executionContext);

        ILinkedDocument GetLinkedDocumentByDocumentId(IExecutionContext executionContext, Guid documentId);
    }

    public interface ICompanySettingsQueryRepository
    {
        ICompanySettingsProjection GetCompanySettings(IExecutionContext executionContext);
    }

    public interface IEmployeePayEventQueryRepository
    {
        IEnumerable<Huxley.API.Entities.PayrollAU.IEmployeePayEvent> GetPayEventsByPayrunId(IExecutionContext executionContext, Guid payrunId);

        Huxley.API.Entities.PayrollAU.IEmployeePayEvent GetPayEventByEmployeePaymentEventId(IExecutionContext executionContext, int employeePaymentEventId);

        /// <summary>
        /// Narrows by three separate criteria: the employee ids, the payroll category ids and the
        /// fromDate to toDate range, so both id sets must be passed even when only one employee is
        /// wanted.
        /// </summary>
        IEnumerable<IHistoricalQualifyingEarningsProjection> GetHistoricalQualifyingEarnings(IExecutionContext executionContext, IEnumerable<int> employeeIds,
            IEnumerable<int> payrollCategoryIds, DateTime fromDate, DateTime toDate);

        IEnumerable<Huxley.API.Entities.PayrollAU.IEmployeePayEvent> GetLastPayEvents(IExecutionContext executionContext, int payRunCount);
    }

    public interface IEmployeePayrollDetailQueryRepository
    {
        /// <summary>
        /// These five members all return the same int-keyed dictionary of payroll details and
        /// differ only in how the rows are narrowed: not at all, by payroll year, by date, or by a
        /// set of employee ids.
        /// </summary>
        IDictionary<int, IEmployeePayrollDetailProjection> GetAll(IExecutionContext executionContext);

        IDictionary<int, IEmployeePayrollDetailProjection> GetAll(IExecutionContext executionContext, int payrollYear);

        IDictionary<int, IEmployeePayrollDetailProjection> GetAll(IExecutionContext executionContext, DateTime date);

        IDictionary<int, IEmployeePayrollDetailProjection> GetByEmployeeIds(IExecutionContext executionContext, IEnumerable<int> employeeIds);

        /// <summary>
        /// Takes nullable ids, so a caller holding int? values need not filter out nulls first;
        /// overload resolution picks this member for an IEnumerable&lt;int?&gt; argument and the
        /// one above for IEnumerable&lt;int&gt;.
        /// </summary>
        IDictionary<int, IEmployeePayrollDetailProjection> GetByEmployeeIds(IExecutionContext executionContext, IEnumerable<int?> employeeIds);
    }

    public interface IPaymentSummaryCompanyDetailsQueryRepository
    {
        IPaymentSummaryCompanyDetailsProjection GetCompanyDetailsProjection(IExecutionContext executionContext);
    }

    public interface IPaymentSummaryCompanyContactDetailsQueryRepository
    {
        IPaymentSummaryCompanyContactDetailsProjection GetCompanyContactDetailsProjection(IExecutionContext executionContext);
    }

    public interface IPayrollSettingsQueryRepository
    {
        IPayrollSettingsProjection GetAll(IExecutionContext executionContext);
    }

    public interface IPayrollCategoryQueryRepository
    {
        /// <summary>
        /// Besides the context, the caller must supply the default federal wages and hours payroll
        /// category ids; the interface does not look them up itself.
        /// </summary>
        IDictionary<int, IPayrollCategoryProjection> GetAll(IExecutionContext executionContext, int defaultFederalWagesPayrollCategoryId, int defaultFederalHoursPayrollCategoryId);
    }

    public interface IEmployeePayrollCategoryRegisterQueryRepository
    {
        IList<IEmployeePayrollCategoryRegistersProjection> GetAll(IExecutionContext executionContext, DateTime? payRunDate = null);
    }

    public interface ITaxTableQueryRepository
    {
        IDictionary<int, ITaxTableProjection> GetAll(IExecutionContext executionContext);
    }

    public interface ICompanyPropertyQueryRepository
    {
        /// <summary>
        /// names is a params array, so callers may pass any number of property names, or none, as
        /// separate arguments; the result is keyed by int, not by the name asked for.
        /// </summary>
        IDictionary<int, ICompanyPropertyProjection> GetCompanyPropertyByName(IExecutionContext executionContext, params string[] names);
    }
}

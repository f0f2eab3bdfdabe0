/*
 * Holds the data for Single Touch Payroll work: sending pay events, a readiness check that reuses
 * the send operation's data, and a pay run declaration. The send operation takes its projections
 * in the constructor. It leaves the pay events, the gateway settings and the per-employee maps as
 * properties that can be set after construction. The readiness check adds only a nullable flag.
 * The declaration takes all its inputs in the constructor and exposes settable ValidationResults
 * for results written back to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.ARLive.BusinessOperations
{
    /// <summary>Pay events to send to the Single Touch Payroll gateway, with what their payload is built from.</summary>
    public class SendPayEventBusinessOperation : IBusinessOperation
    {
        /// <summary>
        /// With this constructor every projection is null and CompanyFileId is Guid.Empty. Only
        /// PayEvents and the two per-employee dictionaries start non-null.
        /// </summary>
        public SendPayEventBusinessOperation()
        {
        }

        /// <summary>
        /// The projections are kept as given and are not copied.
        /// </summary>
        public SendPayEventBusinessOperation(IDictionary<int, IEmployeePayrollDetailProjection> employeePayrollDetails, IPaymentSummaryCompanyDetailsProjection companyDetails,
            IPaymentSummaryCompanyContactDetailsProjection companyContactDetails, IList<IEmployeePayrollCategoryRegistersProjection> employeePayrollCategoryRegisters,
            IDictionary<int, IPayrollCategoryProjection> payrollCategories, IDictionary<int, ITaxTableProjection> taxTables, Guid companyFileId)
        {
            this.EmployeePayrollDetails = employeePayrollDetails;
            this.CompanyDetails = companyDetails;
            this.CompanyContactDetails = companyContactDetails;
            this.EmployeePayrollCategoryRegisters = employeePayrollCategoryRegisters;
            this.PayrollCategories = payrollCategories;
            this.TaxTables = taxTables;
            this.CompanyFileId = companyFileId;
        }

        /// <summary>
        /// Starts as an empty list, so events can be added without creating one first.
        /// </summary>
        public IList<IEmployeePayEvent> PayEvents { get; set; } = new List<IEmployeePayEvent>();

        public string PayEventUrl { get; set; }

        public string PayEventUploaderUrl { get; set; }

        /// <summary>
        /// Timeout for the gateway calls in seconds; it is 0 unless a caller sets it.
        /// </summary>
        public int TimeoutSeconds { get; set; }

        public string AuthToken { get; set; }

        public bool IsOnlineProduct { get; set; }

        public string Version { get; set; }

        public string Region { get; set; }

        public int UserId { get; set; }

        public string Username { get; set; }

        public bool IsStpPhase2 { get; set; }

        public bool IsSuperContributionsCapEnabled { get; set; }

        /// <summary>
        /// Starts empty, so an employee with no entry has no suppression value set.
        /// </summary>
        public IDictionary<int, bool> SuppressQualifyingEarningsByEmployeeId { get; set; } = new Dictionary<int, bool>();

        /// <summary>
        /// Starts empty, keyed by int like the dictionary above; a missing key means no amount was
        /// given for that employee.
        /// </summary>
        public IDictionary<int, decimal> EligibleQualifyingEarningsYtdByEmployeeId { get; set; } = new Dictionary<int, decimal>();

        public IDictionary<int, IEmployeePayrollDetailProjection> EmployeePayrollDetails { get; set; }

        public IPaymentSummaryCompanyDetailsProjection CompanyDetails { get; set; }

        public IPaymentSummaryCompanyContactDetailsProjection CompanyContactDetails { get; set; }

        public IList<IEmployeePayrollCategoryRegistersProjection> EmployeePayrollCategoryRegisters { get; set; }

        public IDictionary<int, IPayrollCategoryProjection> PayrollCategories { get; set; }

        public IDictionary<int, ITaxTableProjection> TaxTables { get; set; }

        /// <summary>
        /// Get-only, so only a constructor can set it, and the parameterless one leaves it as
        /// Guid.Empty.
        /// </summary>
        public Guid CompanyFileId { get; }
    }

    /// <summary>What a Single Touch Payroll readiness check looks at: the employees and payroll categories to check.</summary>
    public class StpReadinessCheckBusinessOperation : SendPayEventBusinessOperation
    {
        /// <summary>
        /// Passes every argument to the base unchanged, so the check sees the same data a send
        /// would.
        /// </summary>
        public StpReadinessCheckBusinessOperation(IDictionary<int, IEmployeePayrollDetailProjection> employeePayrollDetails, IPaymentSummaryCompanyDetailsProjection companyDetails,
            IPaymentSummaryCompanyContactDetailsProjection companyContactDetails, IList<IEmployeePayrollCategoryRegistersProjection> employeePayrollCategoryRegisters,
            IDictionary<int, IPayrollCategoryProjection> payrollCategories, IDictionary<int, ITaxTableProjection> taxTables, Guid companyFileId)
            : base(employeePayrollDetails, companyDetails, companyContactDetails, employeePayrollCategoryRegisters, payrollCategories, taxTables, companyFileId)
        {
        }

        /// <summary>
        /// Null until set, which keeps "not known" apart from true and false.
        /// </summary>
        public bool? IsTransitioningToPhase2 { get; set; }
    }

    /// <summary>A declaration of a pay run sent to the gateway; its visitor sets the errors.</summary>
    public class DeclareStpPayRunBusinessOperation : IBusinessOperation
    {
        /// <summary>
        /// Every value is fixed at construction; payrunId may be null.
        /// </summary>
        public DeclareStpPayRunBusinessOperation(Guid businessId, Guid? payrunId, string authToken, string declarerName, string userRole, string declarationUrl, int timeoutSeconds)
        {
            this.BusinessId = businessId;
            this.PayrunId = payrunId;
            this.AuthToken = authToken;
            this.DeclarerName = declarerName;
            this.UserRole = userRole;
            this.DeclarationUrl = declarationUrl;
            this.TimeoutSeconds = timeoutSeconds;
        }

        public Guid BusinessId { get; }

        public Guid? PayrunId { get; }

        public string AuthToken { get; }

        public string DeclarerName { get; }

        public string UserRole { get; }

        public string DeclarationUrl { get; }

        public int TimeoutSeconds { get; }

        /// <summary>
        /// Starts empty rather than null, so reading it before anything sets it gives no results.
        /// </summary>
        public IEnumerable<IValidationResult> ValidationResults { get; set; } = Enumerable.Empty<IValidationResult>();
    }
}

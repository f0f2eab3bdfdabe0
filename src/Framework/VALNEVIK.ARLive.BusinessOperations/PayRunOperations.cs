/*
 * Business operations that carry pay run data through an operation tree. They are a marker with no
 * data, the pay run, its parameters, an employee's payroll detail, a pay run document, an employee
 * payment template, and an operation pairing a pay run with payroll details keyed by int. Each
 * keeps what it is given in get-only properties. None implements IMapsToDatabaseOperations or
 * IAggregateOperation, so the database tree builder maps them to nothing.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.ARLive.BusinessOperations
{
    /// <summary>
    /// Has no data, like RootBusinessOperation, so only its type tells it apart.
    /// </summary>
    public class RootPayRunOperation : IBusinessOperation
    {
    }

    public class PayRunOperation : IBusinessOperation
    {
        public PayRunOperation(IPayRun payRun)
        {
            this.PayRun = payRun;
        }

        public IPayRun PayRun { get; }
    }

    public class PayRunParametersOperation : IBusinessOperation
    {
        public PayRunParametersOperation(IPayRunParameters payRunParameters)
        {
            this.PayRunParameters = payRunParameters;
        }

        public IPayRunParameters PayRunParameters { get; }
    }

    /// <summary>An employee the pay run pays.</summary>
    public class EmployeePayrollDetailOperation : IBusinessOperation
    {
        /// <summary>
        /// Holds a projection rather than an entity, so it is read data and not a row to save.
        /// </summary>
        public EmployeePayrollDetailOperation(IEmployeePayrollDetailProjection instance)
        {
            this.Instance = instance;
        }

        public IEmployeePayrollDetailProjection Instance { get; }
    }

    public class PayRunDocumentOperation : IBusinessOperation
    {
        public PayRunDocumentOperation(IPayRunDocument instance)
        {
            this.Instance = instance;
        }

        public IPayRunDocument Instance { get; }
    }

    public class EmployeePaymentTemplateOperation : IBusinessOperation
    {
        public EmployeePaymentTemplateOperation(IEmployeePaymentTemplate template)
        {
            this.Template = template;
        }

        public IEmployeePaymentTemplate Template { get; }
    }

    public class NeedCheckSGAmountForUnderEighteenEmployeeOperation : IBusinessOperation
    {
        /// <summary>
        /// The dictionary is kept as given, not copied, so entries the caller adds later show
        /// through EmployeePayrollDetails.
        /// </summary>
        public NeedCheckSGAmountForUnderEighteenEmployeeOperation(IPayRun payRun, IDictionary<int, IEmployeePayrollDetailProjection> employeePayrollDetails)
        {
            this.PayRun = payRun;
            this.EmployeePayrollDetails = employeePayrollDetails;
        }

        public IPayRun PayRun { get; }

        public IDictionary<int, IEmployeePayrollDetailProjection> EmployeePayrollDetails { get; }
    }
}

namespace VALNEVIK.ARLive.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using API;
    using API.Container.Services;
    using API.Exceptions;
    using BusinessOperationProcessor.Visitor;
    using BusinessOperations;
    using VALNEVIK.Huxley.API;
    using VALNEVIK.Huxley.API.ApplicationServices.Container;
    using VALNEVIK.Huxley.API.ARLive.Projections;
    using VALNEVIK.Huxley.API.Core.Validation;
    using VALNEVIK.Huxley.API.Operations;
    using VALNEVIK.Huxley.API.Projections;
    using VALNEVIK.Huxley.Utilities.API;
    using VALNEVIK.Huxley.Utilities.Core;
    using QueryRepository.API.Repositories;
    using QueryRepository.Repositories;
    using QueryRepository.Utilities;

    /// <summary>
    ///     The single touch payroll container service.
    /// </summary>
    public class SingleTouchPayrollContainerService :
        ContainerService<ISingleTouchPayrollContainer, ISingleTouchPayrollContainerResult>, 
        ISingleTouchPayrollContainerService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SingleTouchPayrollContainerService"/> class.
        /// </summary>
        public SingleTouchPayrollContainerService()
        {
            this.EmployeePayEventQueryRepositoryFactory = () => new EmployeePayEventQueryRepository();
            this.EmployeePayrollDetailQueryRepositoryFactory = () => new EmployeePayrollDetailQueryRepository();
            this.PaymentSummaryCompanyContactDetailsQueryRepositoryFactory = () => new PaymentSummaryCompanyContactDetailsQueryRepository();
            this.PaymentSummaryCompanyDetailsRepositoryFactory = () => new PaymentSummaryCompanyDetailsRepository();
            this.PayrollSettingsQueryRepositoryFactory = () => new PayrollSettingsQueryRepository();
            this.PayrollCategoryQueryRepositoryFactory = () => new PayrollCategoryQueryRepository();
            this.EmployeePayrollCategoryRegisterQueryRepositoryFactory = () => new EmployeePayrollCategoryRegistersQueryRepository();
        }

        /// <summary>
        ///     Gets or sets the employee pay event query repository factory.
        /// </summary>
        public Func<IEmployeePayEventQueryRepository> EmployeePayEventQueryRepositoryFactory { get; set; }

        /// <summary>
        /// Gets or sets the employee payroll detail query repository factory.
        /// </summary>
        public Func<IEmployeePayrollDetailQueryRepository> EmployeePayrollDetailQueryRepositoryFactory { get; set; }

        /// <summary>
        /// Gets or sets the payment summary company contact details query repository factory.
        /// </summary>
        public Func<IPaymentSummaryCompanyContactDetailsQueryRepository> PaymentSummaryCompanyContactDetailsQueryRepositoryFactory { get; set; }

        /// <summary>
        /// Gets or sets the payment summary company details repository factory.
        /// </summary>
        public Func<IPaymentSummaryCompanyDetailsQueryRepository> PaymentSummaryCompanyDetailsRepositoryFactory { get; set; }

        /// <summary>
        /// Gets or sets the payroll settings query repository factory.
        /// </summary>
        public Func<IPayrollSettingsQueryRepository> PayrollSettingsQueryRepositoryFactory { get; set; }

        /// <summary>
        /// Gets or sets the payroll category query repository factory.
        /// </summary>
        public Func<IPayrollCategoryQueryRepository> PayrollCategoryQueryRepositoryFactory { get; set; }

        /// <summary>
        /// Gets or sets the employee payroll category register query repository factory.
        /// </summary>
        public Func<IEmployeePayrollCategoryRegisterQueryRepository> EmployeePayrollCategoryRegisterQueryRepositoryFactory { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ITree{T}"/> of <see cref="IBusinessOperation"/> type.
        /// </summary>
        /// <param name="executionContext">The execution context.</param>
        /// <param name="container">The container from which to copy data.</param>
        /// <returns>
        /// An initialized business operation tree.
        /// </returns>
        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext, ISingleTouchPayrollContainer container)
        {
            Tree<IBusinessOperation> businessOperationTree = base.InitializeNewBusinessOperationTree(executionContext, container);

            var employeePayEvents = this.EmployeePayEventQueryRepositoryFactory().GetLastPayEvents(executionContext, 4).ToList();

            businessOperationTree.SetScopedValue(ScopedValues.EmployeePayEvents, employeePayEvents);

            var employeeIds = employeePayEvents.Select(e => e.EmployeePaymentEvent.CardId).Distinct();

            businessOperationTree.SetScopedValue(ScopedValues.EmployeePayrollDetails,
                new Lazy<IDictionary<int, IEmployeePayrollDetailProjection>>(() => this.EmployeePayrollDetailQueryRepositoryFactory().GetByEmployeeIds(executionContext, employeeIds)));

            var payrollSettings = this.PayrollSettingsQueryRepositoryFactory().GetAll(executionContext);

            businessOperationTree.SetScopedValue(ScopedValues.PayrollSettingsProjection, payrollSettings);

            businessOperationTree.SetScopedValue(ScopedValues.PayrollCategories, 
                new Lazy<IDictionary<int, IPayrollCategoryProjection>>(() => this.PayrollCategoryQueryRepositoryFactory().GetAll(executionContext,
                    payrollSettings.DefaultFederalWagesPayrollCategoryId,
                    payrollSettings.DefaultFederalHoursPayrollCategoryId)));

            businessOperationTree.SetScopedValue(ScopedValues.EmployeePayrollCategoryRegisters,
                new Lazy<IList<IEmployeePayrollCategoryRegistersProjection>>(() =>
                    this.EmployeePayrollCategoryRegisterQueryRepositoryFactory().GetAll(executionContext)));

            businessOperationTree.SetScopedValue(ScopedValues.PaymentSummaryCompanyDetailsProjection, new Lazy<IPaymentSummaryCompanyDetailsProjection>(() => this.PaymentSummaryCompanyDetailsRepositoryFactory().GetCompanyDetailsProjection(executionContext)));
            businessOperationTree.SetScopedValue(ScopedValues.PaymentSummaryCompanyContactDetailsProjection, new Lazy<IPaymentSummaryCompanyContactDetailsProjection>(() => this.PaymentSummaryCompanyContactDetailsQueryRepositoryFactory().GetCompanyContactDetailsProjection(executionContext)));

            return businessOperationTree;
        }

        /// <summary>
        ///     Builds the business operation tree.
        /// </summary>
        /// <param name="businessOperationTree">The business operation tree.</param>
        /// <param name="container">The container from which to copy data.</param>
        /// <returns>A business operation tree.</returns>
        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, ISingleTouchPayrollContainer container)
        {
            businessOperationTree.AddChild(new SendPayEventBusinessOperation()
            {
                EmployeePayrollDetails = businessOperationTree.GetEmployeePayrollDetails(),
                PayEvents = businessOperationTree.GetEmployeePayEvents(),
                CompanyDetails = businessOperationTree.GetPaymentSummaryCompanyDetailsProjection(),
                CompanyContactDetails = businessOperationTree.GetPaymentSummaryCompanyContactDetailsProjection(),
                EmployeePayrollCategoryRegisters = businessOperationTree.GetEmployeePayrollCategoryRegisters(),
                PayrollCategories = businessOperationTree.GetPayrollCategories(),
                PayEventUploaderUrl = businessOperationTree.GetExecutionContext().Configuration.PayEventUploaderUrl,
                AuthToken = container.AuthToken,
                TimeoutSeconds = businessOperationTree.GetExecutionContext().Configuration.PayEventUploaderTimeoutSeconds,
            });

            return businessOperationTree;
        }

        /// <summary>
        /// Validates the container.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <returns>True if the container is valid, false otherwise</returns>
        protected override bool ValidateContainer(ISingleTouchPayrollContainer container)
        {
            return true;
        }

        /// <summary>
        ///     Gets the business operation visitors to run through the business operation tree.
        /// </summary>
        /// <returns>
        ///     A list of visitors as factory funcs to run through the business operation tree looking for applicable
        ///     operations. The operation visitors are sorted by the funcs in the list, funcs being called in the same order that
        ///     they appear in the list.
        /// </returns>
        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            IList<Func<IVisitor<IBusinessOperation>>> visitors = base.BusinessOperationTreeVisitors();
            visitors.Add(() => new PayEventOperationVisitor());
            return visitors;
        }

        /// <summary>
        /// Validates the business operations.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="container">The container.</param>
        /// <returns>The container result.</returns>
        protected override ISingleTouchPayrollContainerResult ValidateBusinessOperations(IScopedDictionary context, ISingleTouchPayrollContainer container)
        {
            var validationResults = new List<IValidationResult>();

            return new SingleTouchPayrollContainerResult(validationResults);
        }

        /// <summary>
        /// Maps the business entity to result.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="entity">The entity.</param>
        /// <param name="executionContext">The execution context.</param>
        /// <returns>The container result.</returns>
        protected override ISingleTouchPayrollContainerResult MapBusinessEntityToResult(ISingleTouchPayrollContainer container, IScopedDictionary entity, IExecutionContext executionContext)
        {
            var validationResults = new List<IValidationResult>();

            return new SingleTouchPayrollContainerResult(validationResults);
        }
    }

    /// <summary>
    ///     The container result for <see cref="ContainerService{T, TR}" /> of <see cref="ISingleTouchPayrollContainer" /> and
    ///     <see cref="ISingleTouchPayrollContainerResult" /> types.
    /// </summary>
    [Serializable]
    public class SingleTouchPayrollContainerResult : ISingleTouchPayrollContainerResult
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="SingleTouchPayrollContainerResult" /> class.
        /// </summary>
        public SingleTouchPayrollContainerResult()
        {
            this.ValidationResults = Enumerable.Empty<IValidationResult>();
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="SingleTouchPayrollContainerResult" /> class.
        /// </summary>
        /// <param name="validationResults">The validation results.</param>
        public SingleTouchPayrollContainerResult(IEnumerable<IValidationResult> validationResults)
        {
            this.ValidationResults = validationResults.Where(x => x.Code != ValidationCodes.Success).ToList();
        }

        /// <summary>
        /// Gets or sets the validation results.
        /// </summary>
        public IEnumerable<IValidationResult> ValidationResults { get; set; }
    }
}

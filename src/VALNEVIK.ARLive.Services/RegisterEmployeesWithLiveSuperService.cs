/*
 * Registers the employees paid in a pay-superannuation event with the live super service, using
 * the ContainerService pipeline. InitializeNewBusinessOperationTree stores scoped values on the
 * operation tree. Most of them are lazy lookups that query a repository only when first read,
 * covering the event's employees, their super details, super summaries, general accounting
 * adjustments, payroll categories and employee cards. BuildBusinessOperationTree reads the
 * employee list back under the RegisterEmployeesWithSuper key and delegates tree construction to
 * RegisterEmployeesWithSuperService. ValidateBusinessOperations runs
 * PaySuperannuationEventValidator over the event and keeps only the results that are not Valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.ApplicationServices.Container.ARLive;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Services.API.Events;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.Services
{
    public class RegisterEmployeesWithLiveSuperService :
        ContainerService<IRegisterEmployeesWithLiveSuperContainer, IRegisterEmployeesWithLiveSuperContainerResult>,
        IRegisterEmployeesWithLiveSuperService
    {
        /// <summary>
        /// Scoped-value key shared by InitializeNewBusinessOperationTree, which stores the lazy
        /// employee list under it, and BuildBusinessOperationTree, which reads it back.
        /// </summary>
        public const string RegisterEmployeesWithSuper = "RegisterEmployeesWithSuper";

        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(
            IExecutionContext executionContext, IRegisterEmployeesWithLiveSuperContainer container)
        {
            var businessOperationTree =
                base.InitializeNewBusinessOperationTree(executionContext, container);

            var paySuperAnnuationEvent = container.PaySuperannuationEvent;

            // Without an event, only the payroll category and card lookups below are set;
            // ValidateContainer rejects a null event.
            if (paySuperAnnuationEvent != null)
            {
                var paymentLineIds =
                    paySuperAnnuationEvent.Lines.Select(l => l.EmployeePaymentEventLineId);

                // The line ids are copied into an array here, so both lazy queries below use the
                // same fixed set of ids whenever they run.
                var employeePaymentLineIds = paymentLineIds.ToArray();

                businessOperationTree.SetScopedValue(RegisterEmployeesWithSuper, new Lazy<List<IPaySuperEmployeeRegistrationProjection>>
                    (
                        () =>
                        {
                            var employeeRegistrationQueryRepository =
                                new PaySuperEmployeeRegistrationQueryRepository();

                            IDictionary<int, IPaySuperEmployeeProjection> payrollEmployees =
                                employeeRegistrationQueryRepository.GetEmployeeDetailsForPaySuper(
                                    executionContext, employeePaymentLineIds);

                            // Keeps one projection per card: if the details dictionary holds three
                            // values for card 7 and one for card 9, the list has two entries,
                            // using the first card 7 value GroupBy meets. Cast throws
                            // InvalidCastException when the list is built if any value does not
                            // implement IPaySuperEmployeeRegistrationProjection.
                            return payrollEmployees.Values
                                .GroupBy(e => e.CardId)
                                .Select(a => a.First())
                                .Cast<IPaySuperEmployeeRegistrationProjection>()
                                .ToList();
                        }
                        ));

                // Runs the same repository query as the employee list above but keeps the full
                // dictionary; each lazy performs its own query when first read.
                businessOperationTree.SetScopedValue(ScopedValues.EmployeePaySuperAnnuationDetailsDictionaryLazy,
                    new Lazy<IDictionary<int, IPaySuperEmployeeProjection>>
                    (
                        () =>
                        {
                            var employeeRegistrationQueryRepository =
                                new PaySuperEmployeeRegistrationQueryRepository();

                            return employeeRegistrationQueryRepository.GetEmployeeDetailsForPaySuper(
                                executionContext, employeePaymentLineIds);
                        }
                        ));

                // For a reversal, the previous event is loaded immediately and its lines are keyed
                // by payment line id, so ToDictionary throws if two lines share an id; otherwise
                // all super summaries are loaded lazily under the same key.
                if (paySuperAnnuationEvent.ReversalBusinessEventId != null)
                {
                    var payrollPreviousPaySuperEvent = new PaySuperQueryRepository().GetPaySuperEventById(
                        executionContext, paySuperAnnuationEvent.ReversalBusinessEventId.Value);

                    businessOperationTree.SetScopedValue(
                        ScopedValues.PaySuperSummaryEmployeePaymentLineIdDictionaryLazy,
                        payrollPreviousPaySuperEvent.Lines.ToDictionary(c => c.EmployeePaymentEventLineId));
                }
                else
                {
                    businessOperationTree.SetScopedValue(
                        ScopedValues.PaySuperSummaryEmployeePaymentLineIdDictionaryLazy,
                        new Lazy<IDictionary<int, IPaySuperSummaryProjection>>
                        (
                            () => new PaySuperSummaryQueryRepository().GetAll(executionContext)));
                }

                // The lambda reads container.PaySuperannuationEvent when the value is first used,
                // not when it is stored, and fetches adjustment events for that event's
                // DateOccurred.
                businessOperationTree.SetScopedValue(ScopedValues.SapiGeneralAccountingEventsLazy,
                    new Lazy<IEnumerable<ISAPIGeneralAccountingEvent>>(
                        () =>
                        {
                            var generalAccountingEventQueryRepository =
                                new GeneralAccountingEventQueryRepository();

                            return generalAccountingEventQueryRepository.GetAdjustmentEventByBusinessEventDate(
                                executionContext, container.PaySuperannuationEvent.DateOccurred);
                        }
                    ));
            }

            // Payroll settings are read eagerly, even when there is no event, because the lazy
            // category lookup needs their default federal wages and hours category ids.
            IPayrollSettingsProjection payrollSettings = new PayrollSettingsQueryRepository()
                .GetAll(executionContext);

            businessOperationTree.SetScopedValue(ScopedValues.PayrollAULookupDictionaryLazy,
                new Lazy<IDictionary<int, IPayrollCategoryProjection>>(
                    () => new PayrollCategoryQueryRepository().GetAll(executionContext,
                        payrollSettings.DefaultFederalWagesPayrollCategoryId,
                        payrollSettings.DefaultFederalHoursPayrollCategoryId)
                    ));


            // Only employee cards are loaded, and only on first use.
            businessOperationTree.SetScopedValue(ScopedValues.CardLookupDictionaryLazy,
                new Lazy<IDictionary<int, ICardProjection>>(
                    () => new CardQueryRepository().GetByCardType(executionContext, CardType.EmployeeCard)));

            return businessOperationTree;
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(
            Tree<IBusinessOperation> businessOperationTree, IRegisterEmployeesWithLiveSuperContainer container)
        {
            var executionContext = businessOperationTree.GetExecutionContext();

            var liveSuperApiUrl = executionContext.Configuration.LiveSuperApiUrl;

            var productVersion = executionContext.ApplicationVersion;

            var fileGuid = executionContext.Licence.DataFileGuid;

            // Reads the list stored by InitializeNewBusinessOperationTree; that value is only set
            // when the container has a PaySuperannuationEvent.
            var employees = businessOperationTree.GetScopedValue<string, List<IPaySuperEmployeeRegistrationProjection>>(RegisterEmployeesWithSuper);

            var service = new RegisterEmployeesWithSuperService();

            return service.GetRegisterEmployeeBusinessOperation(businessOperationTree, employees,
                liveSuperApiUrl, productVersion, fileGuid, container.AuthenticationToken);
        }

        /// <summary>
        /// Appends ExternalServiceOperationMappingVisitor after the base visitors, as a factory
        /// that creates a new visitor per call.
        /// </summary>
        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            IList<Func<IVisitor<IBusinessOperation>>> visitors = base.BusinessOperationTreeVisitors();

            visitors.Add(() => new ExternalServiceOperationMappingVisitor());

            return visitors;
        }
        
        /// <summary>
        /// Throws ArgumentException rather than returning false when the event is missing.
        /// </summary>
        protected override bool ValidateContainer(IRegisterEmployeesWithLiveSuperContainer container)
        {
            if (container.PaySuperannuationEvent == null)
            {
                throw new ArgumentException("You must provide a PaySuperannuationEvent to process", "container");
            }

            return true;
        }

        /// <summary>
        /// The result is dynamic, so AddRange binds at run time against whatever ValidationResults
        /// collection NewInstance supplies. Results with code Valid are dropped, so an event that
        /// passes every check yields an empty list.
        /// </summary>
        protected override IRegisterEmployeesWithLiveSuperContainerResult ValidateBusinessOperations(IScopedDictionary context, IRegisterEmployeesWithLiveSuperContainer container)
        {
            var validator = new PaySuperannuationEventValidator();
            var validationResults = validator.ValidateAggregate(context, container.PaySuperannuationEvent);

            dynamic result = ARLiveDynamicType<IRegisterEmployeesWithLiveSuperContainerResult>.NewInstance();
            result.ValidationResults.AddRange(validationResults.Where(c => c.Code != ValidationCode.Valid));

            return result;
        }

        /// <summary>
        /// Returns an empty result instance; nothing from the processed entity is mapped back.
        /// </summary>
        protected override IRegisterEmployeesWithLiveSuperContainerResult MapBusinessEntityToResult(IRegisterEmployeesWithLiveSuperContainer container, IScopedDictionary entity, IExecutionContext executionContext)
        {
            return ARLiveDynamicType<IRegisterEmployeesWithLiveSuperContainerResult>.NewInstance();
        }
    }
}

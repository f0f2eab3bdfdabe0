/*
 * Validates an employee's pay in a pay run in two layers: the structural checks of
 * EmployeePaymentTemplateValidator, then two business rules. The rules are a warning for a missing
 * tax file number and an error for negative net pay.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>The rules of an employee's pay in a pay run; as an aggregate, also those of EmployeePaymentTemplateValidator.</summary>
    public class EmployeePaymentTemplateRuleValidator : RuleValidator<IEmployeePaymentTemplate>
    {
        protected override IEnumerable<BusinessRule<IEmployeePaymentTemplate>> Rules
        {
            get
            {
                // Each lambda returns true when its rule is broken; the description states the
                // condition that should hold. For the tax file rule, missing payroll details or no
                // matching employee give null through ?., and null counts as having no tax file
                // number.
                return new[]
                {
                    new BusinessRule<IEmployeePaymentTemplate>(ValidationCodes.EmployeeHasNoTaxFileNumber, Severity.Warning, nameof(IEmployeePaymentTemplate.EmployeeId),
                        "The employee has a tax file number", (context, template) => string.IsNullOrEmpty(context.GetEmployeePayrollDetails()?.Values
                            .FirstOrDefault(d => d.EmployeeId == template.EmployeeId)?.TaxFileNumber)),
                    new BusinessRule<IEmployeePaymentTemplate>(ValidationCodes.NetPayIsNegative, Severity.Error, nameof(IEmployeePaymentTemplate.NetPay),
                        "The net pay is not negative", (context, template) => template.NetPay < 0)
                };
            }
        }

        public override IEnumerable<IValidationResult> ValidateAggregate(IScopedDictionary context, IEmployeePaymentTemplate aggregate)
        {
            // Structural results come first and rule results follow; ToList evaluates the lazy
            // Concat at once, so both validators run inside this call.
            return new EmployeePaymentTemplateValidator().ValidateAggregate(context, aggregate).Concat(this.Validate(context, aggregate)).ToList();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Validators
{
    /// <summary>The validators by the type of entity they validate.</summary>
    public static class ValidatorMapping
    {
        private static readonly IDictionary<Type, Func<IValidator>> Validators = new Dictionary<Type, Func<IValidator>>
        {
            { typeof(IEmployeePaymentTemplate), () => new EmployeePaymentTemplateRuleValidator() },
            { typeof(IPaySuperannuationEvent), () => new PaySuperannuationEventValidator() },
        };

        /// <summary>The validator of the type or, for an instance type, of the first of its interfaces that has one; null when none has.</summary>
        public static IValidator GetValidator(Type entityType)
        {
            var key = new[] { entityType }.Concat(entityType.GetInterfaces()).FirstOrDefault(Validators.ContainsKey);
            return key == null ? null : Validators[key]();
        }
    }
}

/*
 * Validators built from a list of BusinessRule objects, each pairing a code, severity and property
 * name with a check that says whether the entity breaks it. RuleValidator checks either every rule
 * or only those of one property. Each broken rule becomes a result through AggregateValidator's
 * Result helper. GetValidationRules returns the same list as descriptors, whatever type it is
 * asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators
{
    /// <summary>A rule on one property of an entity, broken when its check says so.</summary>
    public class BusinessRule<T> : IBusinessRuleDescriptor
    {
        public BusinessRule(ValidationCodes code, Severity severity, string propertyName, string description, Func<IScopedDictionary, T, bool> isBroken)
        {
            this.Code = code;
            this.Severity = severity;
            this.PropertyName = propertyName;
            this.Description = description;
            this.IsBroken = isBroken;
        }

        public ValidationCodes Code { get; }

        public Severity Severity { get; }

        public string PropertyName { get; }

        public string Description { get; }

        /// <summary>
        /// Takes the validation context and the entity; true means the rule is broken.
        /// </summary>
        public Func<IScopedDictionary, T, bool> IsBroken { get; }
    }

    /// <summary>A validator made of rules: all of them, or those of one property, are checked; the aggregate check adds the entity's parts.</summary>
    public abstract class RuleValidator<T> : AggregateValidator<T>, IAggregateValidator
    {
        protected abstract IEnumerable<BusinessRule<T>> Rules { get; }

        public IEnumerable<IValidationResult> Validate(IScopedDictionary context, T entity)
        {
            return this.Check(context, entity, this.Rules);
        }

        public IEnumerable<IValidationResult> Validate(IScopedDictionary context, T entity, string propertyName)
        {
            // Matching is exact and case-sensitive; an unknown property name selects no rules and
            // gives an empty result.
            return this.Check(context, entity, this.Rules.Where(r => r.PropertyName == propertyName));
        }

        public IEnumerable<IBusinessRuleDescriptor> GetValidationRules(Type type)
        {
            return this.Rules;
        }

        private IEnumerable<IValidationResult> Check(IScopedDictionary context, T entity, IEnumerable<BusinessRule<T>> rules)
        {
            // ToList runs every check at once, instead of again each time the caller enumerates
            // the results.
            return rules.Where(r => r.IsBroken(context, entity)).Select(r => Result(r.Code, r.Severity, entity, r.PropertyName)).ToList();
        }
    }
}

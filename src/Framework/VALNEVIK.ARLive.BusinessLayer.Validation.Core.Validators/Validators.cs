using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.ARLive.BusinessLayer.Validation.Core.Validators
{
    /// <summary>
    /// A validator that ValidatorMapping gives for an entity type. Besides listing its rules, it has public methods
    /// Validate(IScopedDictionary, entity) and Validate(IScopedDictionary, entity, propertyName), called dynamically.
    /// </summary>
    public interface IValidator
    {
        IEnumerable<IBusinessRuleDescriptor> GetValidationRules(Type type);
    }

    /// <summary>A validator that also has a public ValidateAggregate(IScopedDictionary, entity): the entity with its parts.</summary>
    public interface IAggregateValidator : IValidator
    {
    }

    /// <summary>What a rule of a validator checks.</summary>
    public interface IBusinessRuleDescriptor
    {
        ValidationCodes Code { get; }

        Severity Severity { get; }

        string PropertyName { get; }

        string Description { get; }
    }
}

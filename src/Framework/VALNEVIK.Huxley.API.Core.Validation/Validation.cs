/*
 * Defines severity levels, the validation result contract with a plain settable implementation,
 * and constant aliases onto ValidationCodes values.
 */
using VALNEVIK.Huxley.API;

namespace VALNEVIK.Huxley.API.Core.Validation
{
    public enum Severity
    {
        /// <summary>
        /// As the first member, Error has the value 0, so a result whose Severity is never set
        /// reads as Error and makes AccountContainerService refuse the account.
        /// </summary>
        Error,
        Warning,
        Information
    }

    public interface IValidationResult
    {
        Severity Severity { get; set; }

        ValidationCodes Code { get; set; }

        object BusinessObject { get; set; }

        string PropertyName { get; set; }

        object[] Parameters { get; set; }
    }

    public static class ValidationResultCode
    {
        /// <summary>
        /// Success, NoValidationError, ValidationCode.Valid and ErrorCodes.OK all equal
        /// ValidationCodes.Valid, so a comparison against any of them matches the same value.
        /// </summary>
        public const ValidationCodes Success = ValidationCodes.Valid;

        public const ValidationCodes NoValidationError = ValidationCodes.Valid;
    }

    public static class ValidationCode
    {
        public const ValidationCodes Valid = ValidationCodes.Valid;

        public const ValidationCodes OperationWillCreateDuplicateTransactions = ValidationCodes.OperationWillCreateDuplicateTransactions;

        public const ValidationCodes None = ValidationCodes.None;
    }

    public class ValidationResult : IValidationResult
    {
        public Severity Severity { get; set; }

        public ValidationCodes Code { get; set; }

        public object BusinessObject { get; set; }

        public string PropertyName { get; set; }

        public object[] Parameters { get; set; }
    }

    public static class ErrorCodes
    {
        public const ValidationCodes OK = ValidationCodes.Valid;
    }
}

namespace VALNEVIK.ARLive.Services
{
    using Huxley.API.Entities.PayrollAU;

    /// <summary>
    /// Defines validation error raised during payrun validation
    /// </summary>
    public class PayrunValidationError : IPayrunValidationError
    {
        #region Implementation of IPayrunValidationError

        /// <summary>
        /// Error Code
        /// </summary>
        public string ErrorCode { get; set; }

        /// <summary>
        /// Error Text
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Concepts associated with error code
        /// </summary>
        public string Concept { get; set; }

        #endregion
    }
}

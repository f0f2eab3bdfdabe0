/*
 * Enumerations for online payments: merchant configuration targets, registration and application
 * states, the outcome of payment identification, and the kinds of resource it checks.
 */
namespace VALNEVIK.Huxley.API.Enums.OnlinePayments
{
    public enum MerchantConfigForService
    {
        OnlinePaymentSettings,
        InvoiceControls,
    }

    public enum OnlinePaymentsRegistrationStatus
    {
        NotStarted,
        Approved,
    }

    public enum CustomerPaymentSurchargingRegistrationStatus
    {
        NotStarted,
    }

    public enum T2pApplicationStatusType
    {
        NotRequested,
    }

    public enum PaymentIdentificationStatus
    {
        MATCH,
        NO_MATCH,
        ERROR,
    }

    public enum PaymentResourceType
    {
        InvoiceComments,
        Email,
        CustomForm,
    }
}

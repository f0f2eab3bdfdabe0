/*
 * Reason codes that HuxleyServiceException and HuxleyDataException carry; the others count upward
 * from None, zero.
 */
namespace VALNEVIK.Huxley.API
{
    public enum ExceptionCodes
    {
        None = 0,
        InvalidCompanyForCloudContainer,
        InvalidContext,
        EmailRequiresCloudCompany,
        ApiServiceUnAuthorisedForDataFile,
        InvalidDataFileGuid,
        RecordNotFound,
    }
}

namespace VALNEVIK.Huxley.API
{
    public enum ExceptionCodes
    {
        InvalidCompanyForCloudContainer,
        InvalidContext,
        EmailRequiresCloudCompany,
        ApiServiceUnAuthorisedForDataFile,
        InvalidDataFileGuid,
    }
}

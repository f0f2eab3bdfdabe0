namespace VALNEVIK.Huxley.API
{
    public enum ExceptionCodes
    {
        InvalidCompanyForCloudContainer,
        None = 0,
        InvalidContext,
        EmailRequiresCloudCompany,
        ApiServiceUnAuthorisedForDataFile,
        InvalidDataFileGuid,
        RecordNotFound,
    }
}

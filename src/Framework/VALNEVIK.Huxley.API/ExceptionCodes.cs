namespace VALNEVIK.Huxley.API
{
    public enum ExceptionCodes
    {
        None = 0,
        RecordNotFound,
    }
}

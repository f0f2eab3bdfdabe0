/*
 * Message template whose {0} placeholder takes the document name(s) whose metadata could not be
 * fetched.
 */
namespace VALNEVIK.ARLive.Services
{
    public static class Constants
    {
        public const string AcquireMetadataErrorSeed = "Could not get metadata for document(s) '{0}' from Trinity";
    }
}

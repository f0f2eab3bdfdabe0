/*
 * Converts an ARLive journal transaction into the legacy IJournalTransaction shape. CloneFactory
 * copies the header. Each source line is then rebuilt as a new dynamic legacy line, its fields are
 * copied one by one, and it is linked back to the new transaction before being added to its
 * JournalLines.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.ARLive.API.ValueTypes;
using VALNEVIK.ARLive.Dynamic;

namespace VALNEVIK.ARLive.Services.Extensions
{
    public static class JournalTransactionExtensions
    {
        public static IJournalTransaction ToLegacy(this VALNEVIK.ARLive.API.Entities.IJournalTransaction source)
        {
            // Clone using factory with identical sink type for declared-property copying
            var result = CloneFactory.Copy<VALNEVIK.ARLive.API.Entities.IJournalTransaction, IJournalTransaction, IJournalTransaction>(source);

            // Replace child collection: build legacy lines via typed dynamic interface and copy value types explicitly
            foreach (var line in source.JournalLines)
            {
                var legacyLine = ARLiveDynamicType<IJournalLine>.NewInstance();
                legacyLine.AccountId = line.AccountId;
                legacyLine.Description = line.Description;
                legacyLine.JobId = line.JobId;
                // Amount is written through its Value rather than replaced, so the new line keeps
                // its own Amount instance and only the number is copied.
                legacyLine.Amount.Value = line.Amount.Value;
                legacyLine.IsCredit = line.IsCredit;
                legacyLine.Cleared = line.Cleared;
                legacyLine.ReconciledDate = line.ReconciledDate;
                // Points each line at the cloned legacy transaction, not at the source.
                legacyLine.JournalParent = result;
                result.JournalLines.Add(legacyLine);
            }

            return result;
        }
    }
}

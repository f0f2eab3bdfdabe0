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
                var jl = ARLiveDynamicType<IJournalLine>.NewInstance();
                jl.AccountId = line.AccountId;
                jl.Description = line.Description;
                jl.JobId = line.JobId;
                jl.Amount.Value = line.Amount.Value;
                jl.IsCredit = line.IsCredit;
                jl.Cleared = line.Cleared;
                jl.ReconciledDate = line.ReconciledDate;
                jl.JournalParent = result;
                result.JournalLines.Add(jl);
            }

            return result;
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class CustomFormQueryRepository
    {
        /// <summary>The template of each of the given custom forms that is in the file, by form id.</summary>
        public IDictionary<string, string> GetInvoiceTemplateContentsAsString(IExecutionContext executionContext, List<string> customFormIds)
        {
            // Ids are compared as strings and must equal RecordId.ToString() exactly. Ids with no
            // form are left out, and a duplicate id still yields one entry.
            return executionContext.Connection.Table<CustomFormEntity>()
                .Where(f => customFormIds.Contains(f.RecordId.ToString()))
                .ToDictionary(f => f.RecordId.ToString(), f => f.TemplateContent);
        }
    }
}

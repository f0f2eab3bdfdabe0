/*
 * Reads the default email sender rows as send email profiles, in three ways: one by record id, the
 * one flagged as default, or all of them.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class CompanySendEmailProfileQueryRepository
    {
        public ICompanySendEmailProfile GetCompanySendEmailProfileByDefaultEmailSenderId(IExecutionContext executionContext, int defaultEmailSenderId)
        {
            // Null when no row has the id.
            return executionContext.Connection.Table<DefaultEmailSenderEntity>().FirstOrDefault(s => s.RecordId == defaultEmailSenderId);
        }

        public ICompanySendEmailProfile GetCompanyDefaultSendEmailProfile(IExecutionContext executionContext)
        {
            // When several rows are flagged as default, the first one returned is used; null when
            // none is.
            return executionContext.Connection.Table<DefaultEmailSenderEntity>().FirstOrDefault(s => s.IsDefault);
        }

        public IList<ICompanySendEmailProfile> GetCompanySendEmailProfiles(IExecutionContext executionContext)
        {
            // ToList with a type argument upcasts each entity to the profile interface.
            return executionContext.Connection.Table<DefaultEmailSenderEntity>().ToList<ICompanySendEmailProfile>();
        }
    }
}

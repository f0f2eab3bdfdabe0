/*
 * Plain property-bag classes for four of the container interfaces. Each holds exactly what its
 * interface declares, with no validation, defaults or behaviour. So every list, entity and flag
 * starts as null or false until the caller sets it.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class RecordJournalContainer : IRecordJournalContainer
    {
        public IEnumerable<IGeneralAccountingEvent> GeneralAccountingEventList { get; set; }
    }

    public class AccountContainer : IAccountContainer
    {
        public List<IAccount> AccountList { get; set; }

        public bool IgnoreHeaderAccountDeleteRegisterValuesRule { get; set; }
    }

    public class CompanyDefaultFormContainer : ICompanyDefaultFormContainer
    {
        public ICompanyDefaultForm CompanyDefaultForm { get; set; }
    }

    public class ProfitSplitContainer : IProfitSplitContainer
    {
        public VALNEVIK.Huxley.API.Entities.ProfitSplit.IProfitSplit ProfitSplit { get; set; }
    }
}

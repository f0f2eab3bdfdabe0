using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class RecordJournalContainer : IRecordJournalContainer
    {
        public IEnumerable<IGeneralAccountingEvent> GeneralAccountingEventList { get; set; }
    }
}

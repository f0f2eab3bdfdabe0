using System.Collections.Generic;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public interface IRecordJournalContainer : IObjectContainer
    {
        IEnumerable<IGeneralAccountingEvent> GeneralAccountingEventList { get; set; }
    }
}

using System.Collections.Generic;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.ARLive.API.Container.Services
{
    public interface IRecordJournalContainerResult : IContainerResult
    {
        IEnumerable<int> RecordJournalIds { get; set; }

        int UpdatedRecordJournalId { get; set; }
    }

    public interface IRecordJournalContainerService : IContainerService<IRecordJournalContainer, IRecordJournalContainerResult>
    {
    }
}

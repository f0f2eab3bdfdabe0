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

    public interface IInTrayContainerService
    {
        int GetInTrayDocumentsCount(IExecutionContext context);

        IGetInTrayDocumentsResponse GetInTrayDocuments(IExecutionContext context);
    }

    public interface IGetInTrayDocumentsResponse
    {
        List<Huxley.API.Entities.IDocument> Documents { get; }

        bool ErrorGettingDocumentMetadata { get; }
    }

    public class GetInTrayDocumentsResponse : IGetInTrayDocumentsResponse
    {
        public List<Huxley.API.Entities.IDocument> Documents { get; } = new List<Huxley.API.Entities.IDocument>();

        public bool ErrorGettingDocumentMetadata { get; set; }
    }

    public class GetDocumentMetadataResponse
    {
        public List<Huxley.API.Entities.IDocument> Documents { get; } = new List<Huxley.API.Entities.IDocument>();

        /// <summary>Set when Trinity could not answer; Documents then holds what was read before.</summary>
        public bool ErrorGettingDocumentMetadata { get; set; }
    }

    public interface ILinkedDocumentQueryService
    {
        IList<Huxley.API.Entities.ILinkedDocument> GetUnlinkedDocuments(IExecutionContext executionContext);

        IList<Huxley.API.Entities.ILinkedDocument> GetLinkedDocumentsFromDate(IExecutionContext executionContext, System.DateTime fromDate);

        Huxley.API.Entities.ILinkedDocument GetLinkedDocumentByDocumentId(IExecutionContext executionContext, System.Guid documentId);

        Huxley.API.Entities.ILinkedDocument GetLinkedDocumentByEventLifecycleUid(IExecutionContext executionContext, System.Guid eventLifecycleUid);
    }

    public interface IMetadataQueryService
    {
        GetDocumentMetadataResponse GetDocumentMetadata(IExecutionContext executionContext, IEnumerable<string> documentIds);

        string GetDownloadUrl(IExecutionContext executionContext, string documentId);
    }

    public interface ITrinityMetadataService
    {
        GetDocumentMetadataResponse GetInTrayDocuments(IExecutionContext executionContext, IEnumerable<string> documentIds);
    }
}

/*
 * Holds the requests to a data file's Trinity document service: deleting one document, fetching
 * documents, and updating an in-tray document's link. Each request gets the service configuration
 * and data file Guid from the shared abstract base, and keeps everything in get-only properties.
 * None of these classes implements IMapsToDatabaseOperations or IAggregateOperation, so the
 * database tree builder maps them to no database operations.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Trinity.SDK;

namespace VALNEVIK.ARLive.BusinessOperations.Operations.SmartBills
{
    /// <summary>A call to the Trinity document service of a data file.</summary>
    public abstract class TrinityBusinessOperation : IBusinessOperation
    {
        /// <summary>
        /// The base is abstract, so only the three request types below can be created.
        /// </summary>
        protected TrinityBusinessOperation(ITrinityConfiguration configuration, Guid dataFileGuid)
        {
            this.Configuration = configuration;
            this.DataFileGuid = dataFileGuid;
        }

        public ITrinityConfiguration Configuration { get; }

        public Guid DataFileGuid { get; }
    }

    public class DeleteTrinityDocumentBusinessOperation : TrinityBusinessOperation
    {
        public DeleteTrinityDocumentBusinessOperation(ITrinityConfiguration configuration, Guid dataFileGuid, Guid documentId)
            : base(configuration, dataFileGuid)
        {
            this.DocumentId = documentId;
        }

        /// <summary>
        /// The one document to delete, within the data file that DataFileGuid names.
        /// </summary>
        public Guid DocumentId { get; }
    }

    public class RetrieveTrinityDocumentsBusinessOperation : TrinityBusinessOperation
    {
        public RetrieveTrinityDocumentsBusinessOperation(ITrinityConfiguration configuration, Guid dataFileGuid, DateTime? lastRequest)
            : base(configuration, dataFileGuid)
        {
            this.LastRequest = lastRequest;
        }

        /// <summary>
        /// Nullable: a request may carry no last request time.
        /// </summary>
        public DateTime? LastRequest { get; }
    }

    /// <summary>Links an in-tray document to a business event (or unlinks it, with an empty BusinessEventLifecycleUid).</summary>
    public class UpdateInTrayDocumentBusinessOperation : TrinityBusinessOperation
    {
        public UpdateInTrayDocumentBusinessOperation(ITrinityConfiguration configuration, Guid dataFileGuid, ILinkedDocument linkedDocument)
            : base(configuration, dataFileGuid)
        {
            this.LinkedDocument = linkedDocument;
        }

        /// <summary>
        /// The document's BusinessEventLifecycleUid picks the event it is linked to, and an empty
        /// one means unlinking.
        /// </summary>
        public ILinkedDocument LinkedDocument { get; }
    }
}

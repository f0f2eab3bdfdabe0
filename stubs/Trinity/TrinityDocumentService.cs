// Stand-in for the Trinity document service: per data file, its documents, open upload slots and mail-in address, in memory.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using VALNEVIK.Trinity.SDK.Contracts;

namespace VALNEVIK.Trinity.Stubs
{
    public class TrinityDocumentService
    {
        public const string Received = "received";
        public const string Linked = "linked";
        public const string Deleted = "deleted";

        private static readonly ConcurrentDictionary<Guid, TrinityDocumentService> DataFiles = new ConcurrentDictionary<Guid, TrinityDocumentService>();

        public static TrinityDocumentService ForDataFile(Guid dataFileGuid)
        {
            return DataFiles.GetOrAdd(dataFileGuid, _ => new TrinityDocumentService());
        }

        internal Dictionary<string, MetadataResponse> Documents { get; } = new Dictionary<string, MetadataResponse>();

        internal HashSet<string> UploadSlots { get; } = new HashSet<string>();

        internal string UniqueEmail { get; set; }

        /// <summary>A document arriving (by e-mail unless its channel says otherwise): it gets an id, the received status and time.</summary>
        public string Receive(MetadataResponse document)
        {
            lock (this)
            {
                document.Id = document.Id ?? Guid.NewGuid().ToString();
                document.Status = Received;
                document.Channel = document.Channel ?? "email";
                document.ReceivedAt = document.ReceivedAt ?? DateTime.UtcNow;
                this.Documents[document.Id] = document;
                return document.Id;
            }
        }

        public string StatusOf(string documentId)
        {
            lock (this)
            {
                return this.Documents.TryGetValue(documentId, out var document) ? document.Status : null;
            }
        }
    }
}

// Stand-in for the Trinity SDK (VALNEVIK.Trinity.SDK.Services): the client interface and the error it raises.
using System;
using System.Collections.Generic;
using VALNEVIK.Trinity.SDK.Contracts;

namespace VALNEVIK.Trinity.SDK.Services
{
    public interface ITrinityApiClient
    {
        /// <summary>The time of the request and the ids of the bills received since the given time that wait in the in-tray.</summary>
        Tuple<DateTime, IEnumerable<string>> Bills(DateTime? since);

        IEnumerable<MetadataResponse> Metadata(IEnumerable<string> documentIds, bool includeDeleted);

        string GetUri(string documentId, UriType uriType);

        string GetUniqueEmail();

        string RegenerateUniqueEmail();

        BeginUploadResponse BeginUploadToS3();

        EndS3UploadResponse EndUploadToS3(string key, string filename);

        void DeleteDocument(string documentId);

        void UpdateStatus(string documentId, string status);
    }

    public class TrinityApiException : Exception
    {
        public TrinityApiException(int statusCode, string message) : base(message)
        {
            this.StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }
}

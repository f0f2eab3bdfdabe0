// Stand-in for the Trinity SDK client (VALNEVIK.Trinity.SDK.Services.TrinityApiClient), over the in-memory TrinityDocumentService of the data file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using VALNEVIK.Trinity.SDK.Contracts;
using VALNEVIK.Trinity.Stubs;

namespace VALNEVIK.Trinity.SDK.Services
{
    public class TrinityApiClient : ITrinityApiClient
    {
        private const string EmailDomain = "intray.example.com";

        private readonly ITrinityConfiguration configuration;
        private readonly Guid dataFileGuid;
        private readonly TrinityDocumentService service;

        public TrinityApiClient(ITrinityConfiguration configuration, Guid dataFileGuid)
        {
            this.configuration = configuration;
            this.dataFileGuid = dataFileGuid;
            this.service = TrinityDocumentService.ForDataFile(dataFileGuid);
        }

        private string TenantUrl
        {
            get { return this.configuration.ApiUrl.TrimEnd('/') + "/tenants/" + this.dataFileGuid; }
        }

        public Tuple<DateTime, IEnumerable<string>> Bills(DateTime? since)
        {
            lock (this.service)
            {
                var ids = this.service.Documents.Values
                    .Where(d => d.Status == TrinityDocumentService.Received && (since == null || d.ReceivedAt >= since))
                    .Select(d => d.Id)
                    .ToList();
                return Tuple.Create(DateTime.UtcNow, (IEnumerable<string>)ids);
            }
        }

        public IEnumerable<MetadataResponse> Metadata(IEnumerable<string> documentIds, bool includeDeleted)
        {
            lock (this.service)
            {
                return documentIds.Select(id =>
                {
                    var document = this.Find(id);
                    if (document.Status == TrinityDocumentService.Deleted && !includeDeleted)
                    {
                        throw new TrinityApiException(404, "Document " + id + " was deleted");
                    }

                    var copy = JsonSerializer.Deserialize<MetadataResponse>(JsonSerializer.Serialize(document));
                    copy.ThumbnailUrl = this.GetUri(id, UriType.Thumbnail);
                    return copy;
                }).ToList();
            }
        }

        public string GetUri(string documentId, UriType uriType)
        {
            lock (this.service)
            {
                this.Find(documentId);
            }

            return this.TenantUrl + "/documents/" + Uri.EscapeDataString(documentId) + (uriType == UriType.Thumbnail ? "/thumbnail" : "/content");
        }

        public string GetUniqueEmail()
        {
            lock (this.service)
            {
                return this.service.UniqueEmail ?? this.RegenerateUniqueEmail();
            }
        }

        public string RegenerateUniqueEmail()
        {
            lock (this.service)
            {
                this.service.UniqueEmail = Guid.NewGuid().ToString("N").Substring(0, 12) + "@" + EmailDomain;
                return this.service.UniqueEmail;
            }
        }

        /// <summary>Opens an upload slot: a key and the presigned S3 POST form, its policy signed with the developer key.</summary>
        public BeginUploadResponse BeginUploadToS3()
        {
            var key = this.dataFileGuid + "/" + Guid.NewGuid().ToString("N");
            var policy = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new
            {
                expiration = DateTime.UtcNow.AddHours(1).ToString("o"),
                conditions = new object[] { new { key } }
            })));
            // As in an S3 signature-version-2 POST form, the signature is the base64 HMAC-SHA1 of
            // the base64 policy, but here it is keyed with the developer key rather than an AWS
            // secret key, the access key id is fixed, and the policy lists only the key, although
            // S3 wants a condition for most other form fields too.
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(this.configuration.DeveloperKey ?? string.Empty)))
            {
                lock (this.service)
                {
                    this.service.UploadSlots.Add(key);
                }

                return new BeginUploadResponse
                {
                    Url = this.TenantUrl + "/uploads",
                    Key = key,
                    FileFieldKey = "file",
                    Fields = new BeginUploadFields
                    {
                        AwsAccessKeyId = "TRINITYSTANDIN",
                        Key = key,
                        Policy = policy,
                        Signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(policy))),
                        SuccessActionStatus = "201",
                        Acl = "private",
                        XamzServerSideEncryption = "AES256"
                    }
                };
            }
        }

        /// <summary>Closes an upload slot: the uploaded file becomes a received document.</summary>
        public EndS3UploadResponse EndUploadToS3(string key, string filename)
        {
            lock (this.service)
            {
                if (!this.service.UploadSlots.Remove(key))
                {
                    throw new TrinityApiException(404, "No upload slot " + key);
                }

                var id = this.service.Receive(new MetadataResponse { Channel = "upload", Source = filename });
                var document = this.service.Documents[id];
                return new EndS3UploadResponse { Id = id, Channel = document.Channel, Source = filename, Status = document.Status, ReceivedOn = document.ReceivedAt };
            }
        }

        public void DeleteDocument(string documentId)
        {
            this.UpdateStatus(documentId, TrinityDocumentService.Deleted);
        }

        public void UpdateStatus(string documentId, string status)
        {
            lock (this.service)
            {
                this.Find(documentId).Status = status;
            }
        }

        private MetadataResponse Find(string documentId)
        {
            if (documentId == null || !this.service.Documents.TryGetValue(documentId, out var document))
            {
                throw new TrinityApiException(404, "No document " + documentId);
            }

            return document;
        }
    }
}

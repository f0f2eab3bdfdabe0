// Stand-in for the super portal (LiveSuper/MSuper): per data file, the employees it registered and the batches of superannuation payments with their authorisations.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace VALNEVIK.CloudServices.Stubs
{
    public class MSuperHandler : IServiceHandler
    {
        private readonly ConcurrentDictionary<string, DataFile> dataFiles = new ConcurrentDictionary<string, DataFile>();
        private int lastBatch;

        public string PathPrefix
        {
            get { return "/msuper/datafiles/"; }
        }

        /// <summary>
        /// Under /msuper/datafiles/{dataFile}/, with the user's token as the Authorization header's bearer token (all but the status need it):
        /// GET services/{name}/status: Registered once the file has employees or batches here; only "Super" is Available.
        /// POST employees [{CardId, Name, DateOfBirth}]: registers those with a name and a date of birth.
        /// POST batches {DateOccurred, Lines: [{CardId, Amount}]}; GET batches/{id} and batches/{id}/errors (lines of
        /// employees not registered); POST batches/{id}/authorisations (pending approval only) and batches/{id}/reversal.
        /// </summary>
        public (int StatusCode, string Body) Handle(string method, string path, IDictionary<string, string> query, string body)
        {
            var parts = path.Substring(this.PathPrefix.Length).Split('/');
            var file = this.dataFiles.GetOrAdd(parts[0], _ => new DataFile());
            if (parts.Length == 4 && parts[1] == "services" && parts[3] == "status")
            {
                return Answer(new
                {
                    RegisterStatus = file.Employees.Count + file.Batches.Count > 0 ? "Registered" : "NotRegistered",
                    AvailabilityStatus = parts[2] == "Super" ? "Available" : "Unavailable"
                });
            }

            var token = query["BearerToken"];
            if (string.IsNullOrEmpty(token))
            {
                return (401, "{\"error\":\"sign in to the super portal\"}");
            }

            if (parts.Length == 2 && parts[1] == "employees" && method == "POST")
            {
                return Answer(JsonDocument.Parse(body).RootElement.EnumerateArray().Select(e => Register(file, e)).ToList());
            }

            if (parts.Length == 2 && parts[1] == "batches" && method == "POST")
            {
                var batch = new Batch { Id = "SB" + System.Threading.Interlocked.Increment(ref this.lastBatch).ToString("D6") };
                batch.Lines.AddRange(JsonDocument.Parse(body).RootElement.GetProperty("Lines").EnumerateArray().Select(l => l.GetProperty("CardId").GetInt32()));
                file.Batches[batch.Id] = batch;
                return Answer(Status(file, batch));
            }

            if (parts.Length < 3 || parts[1] != "batches" || !file.Batches.TryGetValue(parts[2], out var saved))
            {
                return (404, "{\"error\":\"no such batch\"}");
            }

            switch (parts.Length == 4 ? parts[3] : null)
            {
                case "errors":
                    return Answer(new { BatchId = saved.Id, LineErrors = Errors(file, saved) });
                case "authorisations" when Status(file, saved).StatusCode != "PendingApproval":
                    return (409, JsonSerializer.Serialize(new { error = "batch " + saved.Id + " is not pending approval" }));
                case "authorisations":
                    saved.AuthorisedBy = token;
                    break;
                case "reversal":
                    saved.Reversed = true;
                    break;
            }

            return Answer(Status(file, saved));
        }

        private static object Register(DataFile file, JsonElement employee)
        {
            var cardId = employee.GetProperty("CardId").GetInt32();
            if (employee.GetProperty("Name").ValueKind != JsonValueKind.String || employee.GetProperty("DateOfBirth").ValueKind != JsonValueKind.String)
            {
                return new { CardId = cardId, EmployeeId = (string)null, Error = "A name and a date of birth are required" };
            }

            return new { CardId = cardId, EmployeeId = file.Employees.GetOrAdd(cardId, id => "EMP" + id.ToString("D6")), Error = (string)null };
        }

        private static List<object> Errors(DataFile file, Batch batch)
        {
            return batch.Lines.Where(cardId => !file.Employees.ContainsKey(cardId))
                .Select(cardId => (object)new { CardId = cardId, Message = "The employee is not registered with the super portal" }).ToList();
        }

        private static (string BatchId, string StatusCode, string Status) Status(DataFile file, Batch batch)
        {
            if (batch.Reversed)
            {
                return batch.AuthorisedBy != null ? (batch.Id, "ReversePaymentSent", "Reversed after payment") : (batch.Id, "ReversePaymentNotSent", "Reversed before payment");
            }

            if (batch.AuthorisedBy != null)
            {
                return (batch.Id, "Sent", "Payment sent");
            }

            return Errors(file, batch).Count > 0 ? (batch.Id, "ValidationFailed", "Failed validation") : (batch.Id, "PendingApproval", "Pending approval");
        }

        private static (int, string) Answer(object value)
        {
            return (200, JsonSerializer.Serialize(value));
        }

        private static (int, string) Answer((string BatchId, string StatusCode, string Status) status)
        {
            return Answer(new { status.BatchId, status.StatusCode, status.Status });
        }

        private class DataFile
        {
            public ConcurrentDictionary<int, string> Employees { get; } = new ConcurrentDictionary<int, string>();

            public ConcurrentDictionary<string, Batch> Batches { get; } = new ConcurrentDictionary<string, Batch>();
        }

        private class Batch
        {
            public string Id { get; set; }

            public List<int> Lines { get; } = new List<int>();

            public string AuthorisedBy { get; set; }

            public bool Reversed { get; set; }
        }
    }
}

// Stand-in for the Single Touch Payroll gateway: businesses registered per data file with their declarers (by auth token),
// pay events received per pay run with their status, and readiness and data checks computed from the payload.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace VALNEVIK.CloudServices.Stubs
{
    public class StpGatewayHandler : IServiceHandler
    {
        private readonly ConcurrentDictionary<Guid, (string StpPhase, bool PreviousBmsIdReady, string[] DeclarerTokens)> businesses =
            new ConcurrentDictionary<Guid, (string, bool, string[])>();

        private readonly ConcurrentDictionary<(Guid, Guid), (JsonNode PayEvent, bool HasErrors, string Status)> payRuns =
            new ConcurrentDictionary<(Guid, Guid), (JsonNode, bool, string)>();

        public string PathPrefix
        {
            get { return "/stp/"; }
        }

        /// <summary>Registers a data file's business for STP; the users of the tokens may declare its pay runs.</summary>
        public void RegisterBusiness(Guid businessId, string stpPhase, bool previousBmsIdReady, params string[] declarerTokens)
        {
            this.businesses[businessId] = (stpPhase, previousBmsIdReady, declarerTokens);
        }

        /// <summary>The last pay event received for the pay run, or null.</summary>
        public JsonNode PayEvent(Guid businessId, Guid payrunId)
        {
            return this.payRuns.TryGetValue((businessId, payrunId), out var payRun) ? payRun.PayEvent : null;
        }

        /// <summary>
        /// POST readinesscheck, datavalidation, payevents, uploader/payevents (a payload);
        /// GET businesses/{id}, businesses/{id}/users, businesses/{id}/payruns/{payrunId};
        /// POST businesses/{id}/payruns/{payrunId}/declaration. The caller's token is the Authorization header's bearer token.
        /// </summary>
        public (int StatusCode, string Body) Handle(string method, string path, IDictionary<string, string> query, string body)
        {
            var segments = path.Substring(this.PathPrefix.Length).Trim('/').Split('/');
            if (method == "POST" && (segments[0] == "readinesscheck" || segments[0] == "datavalidation"))
            {
                return (200, JsonSerializer.Serialize(new { Data = new { Attributes = Check(JsonNode.Parse(body)) } }));
            }

            if (method == "POST" && segments.Last() == "payevents")
            {
                var payEvent = JsonNode.Parse(body);
                var key = ((Guid)payEvent["BusinessId"], (Guid)payEvent["PayrunId"]);
                this.payRuns[key] = (payEvent, Check(payEvent).HasErrors(), "Received");
                return (200, JsonSerializer.Serialize(new { Status = "Received" }));
            }

            if (segments[0] != "businesses" || !Guid.TryParse(segments.ElementAtOrDefault(1), out var businessId) || !this.businesses.TryGetValue(businessId, out var business))
            {
                return (404, "{\"error\":\"no such business\"}");
            }

            var token = query["BearerToken"];
            switch (segments.Length)
            {
                case 2:
                    return (200, JsonSerializer.Serialize(new { business.StpPhase, IsPreviousBmsIdReady = business.PreviousBmsIdReady }));
                case 3 when segments[2] == "users":
                    return (200, JsonSerializer.Serialize(new { IsAuthorisedDeclarer = business.DeclarerTokens.Contains(token) }));
            }

            var payRunKey = (businessId, Guid.TryParse(segments.ElementAtOrDefault(3), out var payrunId) ? payrunId : Guid.Empty);
            if (!this.payRuns.TryGetValue(payRunKey, out var payRun))
            {
                return (404, "{\"error\":\"no such pay run\"}");
            }

            if (method == "POST" && segments.Last() == "declaration")
            {
                if (!business.DeclarerTokens.Contains(token))
                {
                    return (403, "{\"error\":\"not an authorised declarer\"}");
                }

                if (string.IsNullOrEmpty((string)JsonNode.Parse(body)["DeclarerName"]))
                {
                    return (400, "{\"error\":\"the declaration needs the declarer's name\"}");
                }

                payRun.Status = payRun.HasErrors ? "Rejected" : "Accepted";
                this.payRuns[payRunKey] = payRun;
            }

            return (200, JsonSerializer.Serialize(new { payRun.Status }));
        }

        /// <summary>The errors of the business, of the pay run (its payroll categories) and of each employee.</summary>
        private static CheckResult Check(JsonNode payload)
        {
            var employer = payload["EmployerDetails"];
            var businessErrors = new List<object>();
            if (!HasCheckDigits((string)employer?["Abn"], 11, new[] { 10, 1, 3, 5, 7, 9, 11, 13, 15, 17, 19 }, 89, true))
            {
                businessErrors.Add(Error("AbnInvalid", "The ABN is not valid", "Abn"));
            }

            if (string.IsNullOrEmpty((string)employer?["ContactName"]) || string.IsNullOrEmpty((string)employer["ContactPhone"]) && string.IsNullOrEmpty((string)employer["ContactEmail"]))
            {
                businessErrors.Add(Error("ContactDetailsMissing", "A contact name and a phone number or e-mail address are needed", "Contact"));
            }

            var payRunErrors = payload["PayrollCategories"].AsArray()
                .Where(c => string.IsNullOrEmpty((string)c["AtoReportingCategory"]))
                .Select(c => Error("AtoReportingCategoryMissing", c["Name"] + " has no ATO reporting category", (string)c["Name"]))
                .ToList();
            return new CheckResult
            {
                BusinessErrors = new ErrorGroup { Id = payload["BusinessId"].ToString(), Name = (string)employer?["BusinessName"], Errors = businessErrors },
                PayrunErrors = new ErrorGroup { Id = payload["PayrunId"]?.ToString(), Name = "Payroll categories", Errors = payRunErrors },
                EmployeeErrors = (payload["Payees"] ?? payload["Employees"]).AsArray()
                    .Select(e => new ErrorGroup { Id = e["EmployeeId"].ToString(), Name = (string)e["Name"], Errors = EmployeeErrors(e) })
                    .Where(g => g.Errors.Count > 0)
                    .ToList()
            };
        }

        private static List<object> EmployeeErrors(JsonNode employee)
        {
            var errors = new List<object>();
            // Only nine-digit numbers pass, weighted 1, 4, 3, 7, 5, 8, 6, 9, 10 modulo 11 as in
            // the ATO's check; the ATO's eight-digit tax file numbers, which use other weights,
            // fail this stub's check.
            if (!HasCheckDigits((string)employee["TaxFileNumber"], 9, new[] { 1, 4, 3, 7, 5, 8, 6, 9, 10 }, 11, false))
            {
                errors.Add(Error("TaxFileNumberInvalid", "The tax file number is missing or not valid", "TaxFileNumber"));
            }

            if (employee["DateOfBirth"] == null)
            {
                errors.Add(Error("DateOfBirthMissing", "The date of birth is missing", "DateOfBirth"));
            }

            if (employee["YearToDate"]?.AsObject().Any(amount => (decimal)amount.Value < 0) == true)
            {
                errors.Add(Error("YearToDateAmountNegative", "A year-to-date amount is negative", "YearToDate"));
            }

            return errors;
        }

        /// <summary>The ATO check of an ABN (first digit less one) or a tax file number: the weighted digits add up to a multiple of the modulus.</summary>
        private static bool HasCheckDigits(string number, int length, int[] weights, int modulus, bool firstLessOne)
        {
            var digits = (number ?? string.Empty).Where(char.IsDigit).Select(c => c - '0').ToArray();
            if (digits.Length != length)
            {
                return false;
            }

            digits[0] -= firstLessOne ? 1 : 0;
            return digits.Select((d, i) => d * weights[i]).Sum() % modulus == 0;
        }

        private static object Error(string errorCode, string text, string concept)
        {
            return new { ErrorCode = errorCode, Text = text, Concept = concept };
        }

        private class ErrorGroup
        {
            public string Id { get; set; }

            public string Name { get; set; }

            public List<object> Errors { get; set; }
        }

        private class CheckResult
        {
            public ErrorGroup BusinessErrors { get; set; }

            public ErrorGroup PayrunErrors { get; set; }

            public List<ErrorGroup> EmployeeErrors { get; set; }

            public bool HasErrors()
            {
                return this.BusinessErrors.Errors.Count + this.PayrunErrors.Errors.Count + this.EmployeeErrors.Count > 0;
            }
        }
    }
}

/*
 * Every call builds a new RestClient for the given URL and timeout, carrying the caller's token,
 * and sends a GET or POST to an empty relative path, so the URL passed in must already name the
 * resource. Pay run status replies arrive as text and are turned into StpPayRunStatus by member
 * name in Status. No state is kept between calls.
 */
using System;
using VALNEVIK.ARLive.BusinessLayer.API.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll.DataModel;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Utilities.Http;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll
{
    /// <summary>
    /// The client of the Single Touch Payroll gateway. The status URL ends in "/businesses/": a business is under it by
    /// its id, with its pay runs under "/payruns/". The caller's token goes with every call.
    /// </summary>
    public class SingleTouchPayrollService : ISingleTouchPayrollService
    {
        public StpPayRunStatus GetStpPayRunStatus(string url, string authToken, int timeoutSeconds, Guid? businessId, Guid? payrunId)
        {
            // The pay run id follows "/payruns/" under the business URL; a null id leaves the path
            // ending in "/payruns/".
            return Status(Get<StpPayRunStatusResponse>(BusinessUrl(url, businessId) + "/payruns/" + payrunId, authToken, timeoutSeconds));
        }

        public bool GetIsStpPreviousBmsIdReady(string url, string authToken, int timeoutSeconds, Guid? businessId)
        {
            // Builds the business URL here, so url is the "/businesses/" root, whereas
            // GetBusinessDetails uses its url as given.
            return this.GetBusinessDetails(BusinessUrl(url, businessId), authToken, timeoutSeconds, businessId).IsPreviousBmsIdReady;
        }

        public StpBusiness GetBusinessDetails(string url, string authToken, int timeoutSeconds, Guid? businessId)
        {
            return Get<StpBusiness>(url, authToken, timeoutSeconds);
        }

        public bool ValidateUserIsAuthorizedDeclarer(string url, string authToken, int timeoutSeconds, Guid? businessId)
        {
            return Get<StpDeclarerResponse>(url, authToken, timeoutSeconds).IsAuthorisedDeclarer;
        }

        public StpPayrunDataValidationResponse ExecuteDataValidation(HttpRequestSetting httpRequestSetting, PayRunPayload payload, string authToken, Guid companyFileId)
        {
            // The company file id goes in the businessId query parameter appended to the
            // configured URL.
            return Client(httpRequestSetting.Url, authToken, httpRequestSetting.TimeoutSeconds)
                .Post<StpPayrunDataValidationResponse>("?businessId=" + companyFileId, payload);
        }

        /// <summary>Sends the pay event of a pay run; the gateway keeps it until the pay run is declared.</summary>
        public StpPayRunStatus SendPayEvent(string url, string authToken, int timeoutSeconds, PayRunPayload payload)
        {
            return Status(Client(url, authToken, timeoutSeconds).Post<StpPayRunStatusResponse>(string.Empty, payload));
        }

        public StpPayRunStatus DeclarePayRun(string url, string authToken, int timeoutSeconds, string declarerName, string userRole)
        {
            // The body holds only the declarer's name and role.
            return Status(Client(url, authToken, timeoutSeconds)
                .Post<StpPayRunStatusResponse>(string.Empty, new { DeclarerName = declarerName, UserRole = userRole }));
        }

        private static string BusinessUrl(string url, Guid? businessId)
        {
            // Trims trailing slashes before adding one, so "…/businesses/" and "…/businesses" both
            // give "…/businesses/{id}"; a null id adds nothing after the slash.
            return url.TrimEnd('/') + "/" + businessId;
        }

        private static T Get<T>(string url, string authToken, int timeoutSeconds)
        {
            return Client(url, authToken, timeoutSeconds).Get<T>(string.Empty);
        }

        private static Huxley.Utilities.RestClient.RestClient Client(string url, string authToken, int timeoutSeconds)
        {
            return new Huxley.Utilities.RestClient.RestClient(url, timeoutSeconds) { AuthenticationToken = authToken };
        }

        private static StpPayRunStatus Status(StpPayRunStatusResponse response)
        {
            // Enum.Parse matches the status text to a member name, case-sensitively, and throws
            // when no member matches.
            return Enum.Parse<StpPayRunStatus>(response.Status);
        }
    }
}

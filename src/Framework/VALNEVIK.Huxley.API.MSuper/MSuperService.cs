/*
 * Calls the super portal's REST interface over one RestClient built from the portal URL. Each
 * public method sends a single GET or POST to a path that Path builds from CdfId and the version,
 * and returns the portal's JSON reply as the given type. AuthenticationToken is read from and
 * written to the client itself, so the token and CdfId set before a call are the ones that call
 * uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities.RestClient;

namespace VALNEVIK.Huxley.API.MSuper
{
    /// <summary>The super portal (LiveSuper/MSuper) for the data file CdfId, called with the signed-in user's token.</summary>
    public class MSuperService
    {
        /// <summary>
        /// Shared by every call, so a token set on it stays on all later requests.
        /// </summary>
        private readonly RestClient client;
        private readonly string version;

        public MSuperService(string superServiceUrl, string version)
        {
            this.client = new RestClient(superServiceUrl);
            this.version = version;
        }

        public string AuthenticationToken
        {
            get { return this.client.AuthenticationToken; }
            set { this.client.AuthenticationToken = value; }
        }

        /// <summary>
        /// Read on each call by Path; when null, its segment of the path is empty.
        /// </summary>
        public Guid? CdfId { get; set; }

        public List<SuperEmployeeRegistration> RegisterEmployees(IEnumerable<IPaySuperEmployeeRegistrationProjection> employees)
        {
            // Each employee is sent as only its card id, name and date of birth; its
            // LiveCardRegistrationProjection is not sent.
            return this.client.Post<List<SuperEmployeeRegistration>>(this.Path("employees"), employees.Select(e => new { e.CardId, e.Name, e.DateOfBirth }));
        }

        public SuperBatchStatus CreateBatch(SuperBatchRequest batch)
        {
            return this.client.Post<SuperBatchStatus>(this.Path("batches"), batch);
        }

        public SuperBatchStatus GetBatchStatus(string batchPaymentId)
        {
            return this.client.Get<SuperBatchStatus>(this.Path("batches/" + batchPaymentId));
        }

        public SuperBatchStatus AuthoriseBatch(string batchPaymentId)
        {
            // The POST carries an empty JSON object as its body.
            return this.client.Post<SuperBatchStatus>(this.Path("batches/" + batchPaymentId + "/authorisations"), new { });
        }

        /// <summary>Tells the portal that the batch's pay super event has been reversed.</summary>
        public SuperBatchStatus UpdateReversalCompleted(string batchPaymentId)
        {
            return this.client.Post<SuperBatchStatus>(this.Path("batches/" + batchPaymentId + "/reversal"), new { });
        }

        public SuperBatchValidationError GetBatchValidationError(string batchPaymentId)
        {
            return this.client.Get<SuperBatchValidationError>(this.Path("batches/" + batchPaymentId + "/errors"));
        }

        public SuperServiceStatus GetServiceStatus(string serviceName)
        {
            // The service name is URL-escaped, and a null name becomes an empty segment.
            return this.client.Get<SuperServiceStatus>(this.Path("services/" + Uri.EscapeDataString(serviceName ?? string.Empty) + "/status"));
        }

        private string Path(string resource)
        {
            // For resource "batches/B1/errors" and version "1.0" this gives
            // "/msuper/datafiles/{CdfId}/batches/B1/errors?version=1.0"; only the version is
            // escaped here.
            return "/msuper/datafiles/" + this.CdfId + "/" + resource + "?version=" + Uri.EscapeDataString(this.version ?? string.Empty);
        }
    }
}

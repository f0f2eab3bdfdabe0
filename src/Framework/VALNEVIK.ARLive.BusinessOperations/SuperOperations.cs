/*
 * Describes calls to the super portal and two follow-up writes to the company file. Each portal
 * operation carries the portal URL, application version, authentication token and data file id
 * through the shared base, and Client() builds an MSuperService from them for the code that runs
 * the call. The two IMapsToDatabaseOperations types turn a portal answer into database operations.
 * One writes a batch's returned status onto its stored super portal row, and the other writes the
 * service's register and availability status onto the company settings row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.BusinessOperationProcessor;
using VALNEVIK.ARLive.DatabaseOperations.LLBLGen;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.BusinessOperations
{
    /// <summary>A call to the super portal for the data file, which ExternalServiceOperationMappingVisitor makes.</summary>
    public abstract class SuperPortalBusinessOperation : IBusinessOperation
    {
        /// <summary>
        /// Connection details fixed at construction; only Client() reads them back.
        /// </summary>
        private readonly string superApiUrl;
        private readonly string applicationVersion;
        private readonly string authenticationToken;
        /// <summary>
        /// Sent to the portal as the client's CdfId; null is passed through unchanged.
        /// </summary>
        private readonly Guid? dataFileGuid;

        protected SuperPortalBusinessOperation(string superApiUrl, string applicationVersion, string authenticationToken, Guid? dataFileGuid)
        {
            this.superApiUrl = superApiUrl;
            this.applicationVersion = applicationVersion;
            this.authenticationToken = authenticationToken;
            this.dataFileGuid = dataFileGuid;
        }

        /// <summary>
        /// Builds a new client on every call rather than keeping one, so each caller gets its own
        /// instance set up with this operation's URL, version, token and data file id.
        /// </summary>
        public MSuperService Client()
        {
            return new MSuperService(this.superApiUrl, this.applicationVersion) { AuthenticationToken = this.authenticationToken, CdfId = this.dataFileGuid };
        }
    }

    public class AuthoriseSuperBatchPaymentOperation : SuperPortalBusinessOperation
    {
        public AuthoriseSuperBatchPaymentOperation(ISuperBatchPayment batchPayment, string superApiUrl, string applicationVersion, string authenticationToken, Guid? dataFileGuid)
            : base(superApiUrl, applicationVersion, authenticationToken, dataFileGuid)
        {
            this.BatchPayment = batchPayment;
        }

        public ISuperBatchPayment BatchPayment { get; }
    }

    public class SuperBatchPaymentStatusRefreshBusinessOperation : SuperPortalBusinessOperation
    {
        public SuperBatchPaymentStatusRefreshBusinessOperation(string superApiUrl, string applicationVersion, string authenticationToken, Guid? cloudDataFileId, string batchPaymentId)
            : base(superApiUrl, applicationVersion, authenticationToken, cloudDataFileId)
        {
            this.BatchPaymentId = batchPaymentId;
        }

        /// <summary>
        /// The portal's id of the batch whose status is refreshed;
        /// UpdateReversalCompletedBusinessOperation reuses it for the batch whose reversal is
        /// reported.
        /// </summary>
        public string BatchPaymentId { get; }
    }

    /// <summary>Tells the portal that the pay super event of the batch has been reversed.</summary>
    public class UpdateReversalCompletedBusinessOperation : SuperBatchPaymentStatusRefreshBusinessOperation
    {
        public UpdateReversalCompletedBusinessOperation(string superApiUrl, string applicationVersion, string authenticationToken, Guid? cloudDataFileId, string batchPaymentId)
            : base(superApiUrl, applicationVersion, authenticationToken, cloudDataFileId, batchPaymentId)
        {
        }
    }

    public class CreateSuperBatchBusinessOperation : SuperPortalBusinessOperation
    {
        public CreateSuperBatchBusinessOperation(SuperBatchRequest batch, string superApiUrl, string applicationVersion, string authenticationToken, Guid? dataFileGuid)
            : base(superApiUrl, applicationVersion, authenticationToken, dataFileGuid)
        {
            this.Batch = batch;
        }

        public SuperBatchRequest Batch { get; }
    }

    public class RegisterEmployeesWithSuperBusinessOperation : SuperPortalBusinessOperation
    {
        public RegisterEmployeesWithSuperBusinessOperation(List<IPaySuperEmployeeRegistrationProjection> employees, string superApiUrl, string applicationVersion, string authenticationToken, Guid? dataFileGuid)
            : base(superApiUrl, applicationVersion, authenticationToken, dataFileGuid)
        {
            this.Employees = employees;
        }

        public List<IPaySuperEmployeeRegistrationProjection> Employees { get; }
    }

    public class SuperServiceStatusBusinessOperation : SuperPortalBusinessOperation
    {
        /// <summary>
        /// Takes no token: null goes to the base, so the client built for a status check has no
        /// AuthenticationToken set.
        /// </summary>
        public SuperServiceStatusBusinessOperation(string serviceName, string superApiUrl, string applicationVersion, Guid? dataFileGuid)
            : base(superApiUrl, applicationVersion, null, dataFileGuid)
        {
            this.ServiceName = serviceName;
        }

        public string ServiceName { get; }
    }

    /// <summary>Stores the status that the portal gave a batch on the batch's super portal row.</summary>
    public class SuperPortalEventInfoUpdateBusinessOperation : IMapsToDatabaseOperations
    {
        public SuperPortalEventInfoUpdateBusinessOperation(ISuperBatchPayment batchPayment)
        {
            this.BatchPayment = batchPayment;
        }

        public ISuperBatchPayment BatchPayment { get; }

        /// <summary>
        /// Because this is an iterator, the lookup below runs only when the caller starts
        /// enumerating, and its exceptions surface then.
        /// </summary>
        public IEnumerable<IDatabaseCommandOperation> MapToDatabaseOperations(IExecutionContext executionContext)
        {
            // Single requires exactly one stored row for the batch id and throws when there is
            // none or more than one; that row supplies the keys kept in the update below.
            var saved = executionContext.Connection.Table<SuperPortalEventInfoEntity>().Single(i => i.SuperBatchId == this.BatchPayment.BatchPaymentId);
            // The portal status operation is yielded before the entity save, so a consumer that
            // runs the sequence in order sees it first.
            yield return new SuperPortalEventInfoUpdateDatabaseOperation(this.BatchPayment);
            // A new entity with IsNew false and the stored RecordId makes the save an update of
            // the existing row; BusinessEventId and SuperBatchId are copied from the stored row
            // while StatusCode and Status take the portal's values.
            yield return new SaveEntityOperation<SuperPortalEventInfoEntity>(new SuperPortalEventInfoEntity
            {
                IsNew = false,
                RecordId = saved.RecordId,
                BusinessEventId = saved.BusinessEventId,
                SuperBatchId = saved.SuperBatchId,
                StatusCode = this.BatchPayment.BatchPaymentStatus.Code,
                Status = this.BatchPayment.BatchPaymentStatus.Status
            });
        }
    }

    /// <summary>Stores the super portal's service status in the company settings.</summary>
    public class CompanySettingsSuperStatusUpdateBusinessOperation : IMapsToDatabaseOperations
    {
        public CompanySettingsSuperStatusUpdateBusinessOperation(SuperServiceStatus status)
        {
            this.Status = status;
        }

        public SuperServiceStatus Status { get; }

        public IEnumerable<IDatabaseCommandOperation> MapToDatabaseOperations(IExecutionContext executionContext)
        {
            // First takes the first company settings row and throws if the table is empty; any
            // further rows are left as they are.
            var settings = executionContext.Connection.Table<CompanySettingsEntity>().First();
            // Both enum values are stored as their integer values.
            settings.SuperStatus = (int)this.Status.RegisterStatus;
            settings.SuperServiceStatus = (int)this.Status.AvailabilityStatus;
            yield return new SaveEntityOperation<CompanySettingsEntity>(settings);
        }
    }
}

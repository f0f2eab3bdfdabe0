using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace VALNEVIK.Huxley.API.MSuper
{
    /// <summary>The state of a super portal batch; the portal names it.</summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum BatchPaymentStatusCode
    {
        NotSent,
        ValidationFailed,
        PendingApproval,
        Sent,
        ReversePaymentNotSent,
        ReversePaymentSent,
        ReversePaymentRejected,
    }

    public class BatchPaymentStatus
    {
        public BatchPaymentStatus()
        {
        }

        public BatchPaymentStatus(BatchPaymentStatusCode code, string status)
        {
            this.Code = code;
            this.Status = status;
        }

        public BatchPaymentStatusCode Code { get; set; }

        /// <summary>The status as the portal words it.</summary>
        public string Status { get; set; }
    }

    public class BatchPaymentAuthorisation
    {
        /// <summary>The authorising user's super portal token.</summary>
        public string AuthenticationToken { get; set; }
    }

    public interface ISuperBatchPayment
    {
        string BatchPaymentId { get; set; }

        BatchPaymentStatus BatchPaymentStatus { get; set; }

        BatchPaymentAuthorisation CurrentAuthorisation { get; set; }
    }

    /// <summary>A pay super event's batch at the super portal.</summary>
    [Serializable]
    public class SuperBatchPayment : ISuperBatchPayment
    {
        public string BatchPaymentId { get; set; }

        public int PaySuperRecordId { get; set; }

        public string PaySuperEventId { get; set; }

        public BatchPaymentStatus BatchPaymentStatus { get; set; }

        public BatchPaymentAuthorisation CurrentAuthorisation { get; set; }
    }

    /// <summary>What syncing an employee with the super portal does: nothing (already registered, or not an employee), or registers it.</summary>
    public enum EmployeeRegistrationSyncOutcome
    {
        NotRequired,
        Registered,
    }

    public class EmployeePaySuperSyncResult
    {
        public bool Succeeded { get; private set; }

        /// <summary>Empty when the sync failed or was skipped.</summary>
        public EmployeeRegistrationSyncOutcome? Outcome { get; private set; }

        public static EmployeePaySuperSyncResult Failed()
        {
            return new EmployeePaySuperSyncResult();
        }

        public static EmployeePaySuperSyncResult Skipped()
        {
            return new EmployeePaySuperSyncResult { Succeeded = true };
        }

        public static EmployeePaySuperSyncResult For(EmployeeRegistrationSyncOutcome outcome)
        {
            return new EmployeePaySuperSyncResult { Succeeded = true, Outcome = outcome };
        }
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum LiveSuperServiceRegisterStatus
    {
        NotRegistered,
        Registered,
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum LiveSuperServiceAvailabilityStatus
    {
        Unavailable,
        Available,
    }

    public interface ILiveServiceRegisterStatus
    {
        LiveSuperServiceRegisterStatus LiveSuperServiceRegisterStatus { get; set; }
    }

    public interface ISuperServiceAvailabilityStatus
    {
        LiveSuperServiceAvailabilityStatus LiveSuperServiceAvailabilityStatus { get; set; }
    }

    /// <summary>A batch of superannuation payments for the portal to make: one line per liability paid.</summary>
    public class SuperBatchRequest
    {
        public DateTime DateOccurred { get; set; }

        public List<SuperBatchLine> Lines { get; set; }
    }

    public class SuperBatchLine
    {
        /// <summary>The employee's card.</summary>
        public int CardId { get; set; }

        public decimal Amount { get; set; }
    }

    public class SuperBatchStatus
    {
        public string BatchId { get; set; }

        public BatchPaymentStatusCode StatusCode { get; set; }

        public string Status { get; set; }
    }

    /// <summary>The portal's answer for an employee it was asked to register: its id for the employee, or why it refused.</summary>
    public class SuperEmployeeRegistration
    {
        public int CardId { get; set; }

        public string EmployeeId { get; set; }

        public string Error { get; set; }
    }

    public class SuperBatchValidationError
    {
        public string BatchId { get; set; }

        public List<SuperBatchLineError> LineErrors { get; set; }
    }

    public class SuperBatchLineError
    {
        public int CardId { get; set; }

        public string Message { get; set; }
    }

    public class SuperServiceStatus
    {
        public LiveSuperServiceRegisterStatus RegisterStatus { get; set; }

        public LiveSuperServiceAvailabilityStatus AvailabilityStatus { get; set; }
    }
}

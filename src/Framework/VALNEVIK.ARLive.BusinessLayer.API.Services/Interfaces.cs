/*
 * Declares the business-layer services for linked documents, e-mail, notifications and Single
 * Touch Payroll. The e-mail and notification services each send a batch for one data file. The
 * payroll interfaces split the work between builders and gateway calls. The builders turn business
 * operations into readiness-check and pay-run payloads. The pay-run builder later adds current
 * template data and qualifying earnings. A suppression builder decides, per employee, what
 * qualifying earnings to hold back. The gateway services send the payloads and answer status,
 * readiness, business-detail and declarer questions.
 */
using System.Collections.Generic;
using System;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Trinity.SDK;

namespace VALNEVIK.ARLive.BusinessLayer.API.Services
{
    public interface ILinkedDocumentService
    {
        ITrinityConfiguration GetTrinityConfiguration(IExecutionContext executionContext);
    }

    public interface IEmailInvoiceService
    {
        void SendEmails(Guid dataFileGuid, string companyName, IEnumerable<IEmailDetails> emailDetails, IEmailProperties emailProperties);
    }

    public interface INotificationService
    {
        void SendNotifications(Guid dataFileGuid, IEnumerable<INotificationDetails> notificationDetails);
    }

    /// <summary>The Single Touch Payroll gateway. Its calls throw RestClientException when the gateway answers an HTTP error.</summary>
    public interface ISingleTouchPayrollService
    {
        /// <summary>
        /// Each of these gateway calls takes the URL, the auth token, a timeout in seconds and the
        /// business id, and builds its request from them.
        /// </summary>
        Huxley.API.Enums.StpPayRunStatus GetStpPayRunStatus(string url, string authToken, int timeoutSeconds, Guid? businessId, Guid? payrunId);

        bool GetIsStpPreviousBmsIdReady(string url, string authToken, int timeoutSeconds, Guid? businessId);

        Implementation.Services.SingleTouchPayroll.DataModel.StpBusiness GetBusinessDetails(string url, string authToken, int timeoutSeconds, Guid? businessId);

        bool ValidateUserIsAuthorizedDeclarer(string url, string authToken, int timeoutSeconds, Guid? businessId);

        /// <summary>
        /// Unlike the calls above, data validation takes an HttpRequestSetting in place of the URL
        /// and timeout, plus the company file id. It returns the gateway's errors grouped by
        /// business, pay run and employee.
        /// </summary>
        Implementation.Services.SingleTouchPayroll.DataModel.StpPayrunDataValidationResponse ExecuteDataValidation(Huxley.Utilities.Http.HttpRequestSetting httpRequestSetting,
            Implementation.Services.SingleTouchPayroll.PayRunPayload payload, string authToken, Guid companyFileId);
    }

    public interface ISingleTouchPayrollReadinessCheckService
    {
        IEnumerable<Huxley.API.Core.Validation.IValidationResult> ExecuteReadinessCheck(Huxley.Utilities.Http.HttpRequestSetting httpRequestSetting,
            Implementation.Services.SingleTouchPayroll.StpReadinessCheckPayload payload);
    }

    public interface IStpReadinessCheckPayloadBuilder
    {
        Implementation.Services.SingleTouchPayroll.StpReadinessCheckPayload Build(BusinessOperations.StpReadinessCheckBusinessOperation operation);
    }

    public interface IPayRunPayloadBuilder
    {
        Implementation.Services.SingleTouchPayroll.PayRunPayload BuildPayRunPayload(BusinessOperations.SendPayEventBusinessOperation operation);

        /// <summary>
        /// The payload's payees must already exist, because template amounts are added to the
        /// matching payee's year to date and templates of employees without a payee are dropped.
        /// </summary>
        void AddCurrentDataToPayload(Implementation.Services.SingleTouchPayroll.PayRunPayload payload, IEnumerable<Huxley.API.Entities.PayrollAU.IEmployeePaymentTemplate> employeePaymentTemplates,
            IDictionary<int, Huxley.API.Projections.IPayrollCategoryProjection> payrollCategories);

        /// <summary>
        /// The suppression map is keyed by employee id; an employee missing from it gets
        /// unsuppressed qualifying earnings.
        /// </summary>
        void AddQualifyingEarnings(Implementation.Services.SingleTouchPayroll.PayRunPayload payload, IDictionary<int, Huxley.API.Projections.IPayrollCategoryProjection> payrollCategories,
            bool isSuperContributionsCapEnabled, IDictionary<int, Implementation.Services.SingleTouchPayroll.QualifyingEarningsSuppression> suppressionByEmployeeId);
    }

    public interface IQualifyingEarningsSuppressionDecisionBuilder
    {
        Implementation.Services.SingleTouchPayroll.HistoricalQualifyingEarningsCriteria BuildHistoricalQualifyingEarningsCriteria(
            IList<Huxley.API.Entities.PayrollAU.IEmployeePayEvent> payEvents, IDictionary<int, Huxley.API.Projections.IEmployeePayrollDetailProjection> employeePayrollDetails,
            IDictionary<int, Huxley.API.Projections.IPayrollCategoryProjection> payrollCategories, DateTime paymentDate);

        /// <summary>
        /// Returns a map keyed by employee id, in the shape that AddQualifyingEarnings takes as
        /// suppressionByEmployeeId.
        /// </summary>
        IDictionary<int, Implementation.Services.SingleTouchPayroll.QualifyingEarningsSuppression> BuildSuppressQualifyingEarningsByEmployeeId(
            IList<Huxley.API.Entities.PayrollAU.IEmployeePayEvent> payEvents, IDictionary<int, Huxley.API.Projections.IEmployeePayrollDetailProjection> employeePayrollDetails,
            IDictionary<int, Huxley.API.Projections.IPayrollCategoryProjection> payrollCategories, DateTime paymentDate,
            IEnumerable<Huxley.API.Projections.IHistoricalQualifyingEarningsProjection> historicalQualifyingEarnings);
    }
}

/*
 * Sends notifications for a cloud company file by turning the container's notification details
 * into one request operation. InitializeNewBusinessOperationTree first checks the company file,
 * then creates the notification service from the configured email queue name and credentials.
 * ValidateBusinessOperations runs email, SMS and summary reminder validators over each detail. The
 * request visitor receives the service stored in _notificationService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.API.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.Notification;
using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Notification;
using VALNEVIK.Huxley.API.ApplicationServices.Services;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.Services
{
    public class NotificationContainerService : ContainerService<INotificationContainer, INotificationContainerResult>, INotificationContainerService
    {
        /// <summary>
        /// Set in InitializeNewBusinessOperationTree and read by the visitor factory, so it stays
        /// null until initialisation has run for this instance.
        /// </summary>
        private INotificationService _notificationService;

        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext, INotificationContainer container)
        {
            // Runs before the service is created and before the base tree is initialised, so an
            // unsuitable company file throws without touching the email queue.
            ValidateCompany(executionContext);

            var config = executionContext.Configuration;
            _notificationService = new NotificationService(config.OnlineEmailQueueName, config.OnlineEmailQueueCredentails);

            return base.InitializeNewBusinessOperationTree(executionContext, container);
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(Tree<IBusinessOperation> businessOperationTree, INotificationContainer container)
        {
            var executionContext = businessOperationTree.GetExecutionContext();
            InsertBusinessOperations(executionContext, businessOperationTree, container);

            return businessOperationTree;
        }

        private void InsertBusinessOperations(IExecutionContext executionContext, Tree<IBusinessOperation> businessOperationTree, INotificationContainer container)
        {
            // A single operation carries all the notification details; CloudDataFileGuid.Value
            // throws if that GUID has no value.
            var operation = new NotificationRequestBusinessOperation(executionContext.CloudDataFileGuid.Value, container.NotificationDetails);
            businessOperationTree.AddChild(operation);
        }

        protected override bool ValidateContainer(INotificationContainer container)
        {
            // An empty detail list is rejected by exception rather than by a validation result.
            if (!container.NotificationDetails.Any())
            {
                throw new ArgumentException("You must provide a Business Event record id to process", nameof(container));
            }
            return true;
        }

        protected override INotificationContainerResult ValidateBusinessOperations(IScopedDictionary context, INotificationContainer container)
        {
            var results = new List<IValidationResult>();
            var emailValidator = new EmailMessageValidator();
            var smsValidator = new NotificationMessageValidator();
            var summaryReminderValidator = new SummaryReminderValidator();

            foreach (var notificationDetails in container.NotificationDetails)
            {
                // Reminder resource types skip the general email validator, so their email
                // messages are checked only where a later branch applies.
                if (notificationDetails.EmailMessage != null && !NotificationCommonValues.ReminderResourceTypes.Contains(notificationDetails.ResourceType))
                {
                    results.AddRange(emailValidator.ValidateAggregate(context, notificationDetails.EmailMessage));
                }

                // A detail can add results from several validators; a BusinessReminder detail is
                // also passed whole to the summary reminder validator.
                if (EmailResourceType.BusinessReminder.Equals(notificationDetails.ResourceType))
                {
                    results.AddRange(summaryReminderValidator.ValidateAggregate(context, notificationDetails));
                }

                if (notificationDetails.SmsMessage != null)
                {
                    results.AddRange(smsValidator.ValidateAggregate(context, notificationDetails.SmsMessage));
                }
            }

            // The result constructor drops NoError entries, so only entries with other codes
            // remain.
            return new NotificationContainerResult(results);
        }

        protected override INotificationContainerResult MapBusinessEntityToResult(INotificationContainer container, IScopedDictionary entity, IExecutionContext executionContext)
        {
            // Returns an empty result, which WasSent reports as sent because it holds no errors.
            return new NotificationContainerResult();
        }

        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            var visitors = base.BusinessOperationTreeVisitors();

            // The lambda reads _notificationService when it is invoked, not when it is added, so
            // the visitor gets whatever service the field holds at that moment.
            visitors.Add(() => new NotificationRequestOperationVisitor(_notificationService));

            return visitors;
        }

        /// <summary>
        /// Throws EmailRequiresCloudCompany for non-cloud files and
        /// ApiServiceUnAuthorisedForDataFile when the licence or its data file GUID is missing.
        /// </summary>
        private void ValidateCompany(IExecutionContext executionContext)
        {
            if (!executionContext.IsCloudCompanyFile)
            {
                throw new HuxleyServiceException(Huxley.API.ExceptionCodes.EmailRequiresCloudCompany);
            }
            if (executionContext.Licence == null || !executionContext.Licence.DataFileGuid.HasValue)
            {
                throw new HuxleyServiceException(Huxley.API.ExceptionCodes.ApiServiceUnAuthorisedForDataFile, "Cannot find Licence.DataFileGuid for use in emailing");
            }
        }
    }
}

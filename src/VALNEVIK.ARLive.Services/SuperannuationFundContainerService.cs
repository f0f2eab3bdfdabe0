/*
 * Saves a superannuation fund, inserting it when it is new and updating it otherwise, and sends
 * audit notifications for cloud company files. For an existing fund,
 * InitializeNewBusinessOperationTree registers a lazy load of the stored record.
 * BuildBusinessOperationTree puts the container's authentication token into scope and passes
 * UpdateItem the aggregate root from GetDatabaseAggregateRoot. Extra visitors are appended to both
 * the business and the database operation trees. MapBusinessEntityToResult stores the saved
 * entity's RecordId in _savedRecordId, which PostProcessBusinessOperationTree hands to the audit
 * visitor, so this instance carries state between those two calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.AuditNotifications;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.BusinessObjectServices;
using VALNEVIK.ARLive.BusinessLayer.Validation.Validators;
using VALNEVIK.ARLive.BusinessOperationProcessor.Visitor;
using VALNEVIK.ARLive.DatabaseOperationProcessor.LLBLGen;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Domain.LLBLGen.FactoryClasses;
using VALNEVIK.Huxley.Services.API.PayrollAU.Entities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.API;
using VALNEVIK.Huxley.Utilities.AuditHistoryNotifications;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.ARLive.Services
{
    public class SuperannuationFundContainerService : ContainerService<ISuperannuationFundContainer, ISuperannuationFundContainerResult>, ISuperannuationFundContainerService
    {
        private static readonly ILogger Logger = VALNEVIK.Huxley.VersionIndependent.Utilities.Logging.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Record id of the saved fund as found by MapBusinessEntityToResult; it stays 0 until that
        /// method runs, and is set to 0 when no entity is found.
        /// </summary>
        private int _savedRecordId;
        /// <summary>
        /// Builds the audit visitor from a notifier and a record id. The parameterless constructor
        /// supplies a default factory, and the second constructor lets callers substitute another.
        /// </summary>
        private readonly Func<IAuditHistoryNotifier, int, SendAuditNotificationsVisitor> _sendAuditNotificationsVisitorFactory;

        public SuperannuationFundContainerService()
        : this((notifier, recordId) => new SendAuditNotificationsVisitor(notifier, recordId))
        {
        }

        public SuperannuationFundContainerService(Func<IAuditHistoryNotifier, int, SendAuditNotificationsVisitor> sendAuditNotificationsVisitorFactory)
        {
            _sendAuditNotificationsVisitorFactory = sendAuditNotificationsVisitorFactory;
        }

        protected override Tree<IBusinessOperation> InitializeNewBusinessOperationTree(IExecutionContext executionContext,
            ISuperannuationFundContainer container)
        {
            Tree<IBusinessOperation> businessOperationTree = base.InitializeNewBusinessOperationTree(executionContext,
                container);

            // A new fund has no stored record, so the lookup is registered only for existing
            // funds, and its query runs only when the value is first read.
            if (!container.SuperannuationFund.IsNew)
            {
                businessOperationTree.SetScopedValue(ScopedValues.SuperannuationFundScopeValue, new Lazy<ISAPISuperannuationFund>(() =>
                {
                    var repository = new SuperannuationFundQueryRepository();
                    return repository.GetById(executionContext, container.SuperannuationFund.Id);
                }));
            }

            return businessOperationTree;
        }

        protected override Tree<IBusinessOperation> BuildBusinessOperationTree(
            Tree<IBusinessOperation> businessOperationTree,
            ISuperannuationFundContainer container)
        {
            // The token is placed in scope before the service adds its operations.
            businessOperationTree.SetScopedValue(AuthenticationTokenScopeValues.AuthenticationToken, container.AuthenticationToken);

            var superannuationFundService = new SuperannuationFundService();

            var localEntity = container.SuperannuationFund;
            if (localEntity.IsNew)
            {
                superannuationFundService.InsertItem(businessOperationTree, localEntity);
            }
            else
            {
                // Updates receive both the incoming entity and the aggregate root returned by
                // GetDatabaseAggregateRoot.
                superannuationFundService.UpdateItem(businessOperationTree, localEntity, businessOperationTree.GetDatabaseAggregateRoot<ISAPISuperannuationFund>());
            }
            return businessOperationTree;
        }

        public override IList<Func<IVisitor<IBusinessOperation>>> BusinessOperationTreeVisitors()
        {
            IList<Func<IVisitor<IBusinessOperation>>> visitors = base.BusinessOperationTreeVisitors();
            // Extends the base visitor list rather than replacing it.
            visitors.Add(() => new SuperannuationFundOperationVisitor());
            return visitors;
        }

        protected override bool ValidateContainer(ISuperannuationFundContainer container)
        {
            // The throw is this if's only statement despite the blank line: a null fund stops
            // processing with an ArgumentException naming the container parameter.
            if (container.SuperannuationFund == null)

                throw new ArgumentException("You must provide an SuperannuationFundContainer to process",
                                            "container");

            return true;
        }

        /// <summary>
        /// Performs the local validate entity.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="container">The container.</param>
        protected override ISuperannuationFundContainerResult ValidateBusinessOperations(IScopedDictionary context,
            ISuperannuationFundContainer container)
        {
            var validator = new SuperannuationFundValidator();
            // Only the fund itself is validated, and the result constructor drops the Valid
            // entries.
            var results = validator.ValidateAggregate(context, container.SuperannuationFund);
            return new SuperannuationFundContainerResult(results);
        }

        protected override ISuperannuationFundContainerResult MapBusinessEntityToResult(ISuperannuationFundContainer container,
            IScopedDictionary scopedDictionary, IExecutionContext executionContext)
        {
            var entityName = (new SuperannuationFundEntityFactory()).ForEntityName;
            // SingleOrDefault returns null when no entity of that name is in scope and throws
            // InvalidOperationException when there are several.
            var entity = scopedDictionary.GetBusinessEntities<Huxley.Domain.LLBLGen.EntityClasses.SuperannuationFundEntity>(entityName).SingleOrDefault();

            // A missing entity yields 0 through the null-conditional and null-coalescing
            // operators.
            _savedRecordId = entity?.RecordId ?? 0;

            return new SuperannuationFundContainerResult();
        }

        public override IList<Func<IVisitor<IDatabaseCommandOperation>>> DatabaseOperationTreeVisitors(
            IExecutionContext executionContext, IScopedDictionary scope, Tree<IDatabaseCommandOperation> databaseOperationTree)
        {
            var visitors = base.DatabaseOperationTreeVisitors(executionContext, scope, databaseOperationTree);
            // The audit history visitor runs in addition to, and after, the base database
            // visitors.
            visitors.Add(() => new SuperannuationFundAuditHistoryDatabaseOperationVisitor());
            return visitors;
        }

        /// <summary>
        /// Sends a notification of the undertaken business operation tree for auditing.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="executionContext">The execution context.</param>
        /// <param name="businessOperationTree">The business operation tree.</param>
        public override void PostProcessBusinessOperationTree(ISuperannuationFundContainer container, IExecutionContext executionContext, Tree<IBusinessOperation> businessOperationTree)
        {
            // Files that are not cloud company files get no notifications, so IsOnlineFile below
            // is always true.
            if (!executionContext.IsCloudCompanyFile)
            {
                return;
            }

            // Any failure while building the notifier or applying the visitor is logged and
            // swallowed, so it never propagates out of this method.
            try
            {
                // Need the data file guid and the id of the record saved
                var notifier = new AuditHistoryNotifier(
                    new CompanyFileData()
                    {
                        CompanyName = executionContext.CompanyName,
                        ComplianceRegion = executionContext.Licence.ProductProfile.ComplianceRegion.ToString(),
                        DataFileGuid = executionContext.Licence.DataFileGuid.ToString(),
                        SerialNumber = executionContext.Licence.SerialNumber,
                        Uid = executionContext.AuthenticationUserId.ToString(),
                        IsOnlineFile = executionContext.IsCloudCompanyFile
                    },
                    new AuditNotificationQueueService(executionContext.Configuration));

                // Uses _savedRecordId as it stands when this runs; it is 0 if
                // MapBusinessEntityToResult found no entity or has not run on this instance.
                var visitor = _sendAuditNotificationsVisitorFactory(notifier, _savedRecordId);
                businessOperationTree.Apply(visitor);
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Failed to send audit notifications", ex);
            }
        }

        /// <summary>
        /// Marked Serializable so instances can go through .NET serialization.
        /// </summary>
        [Serializable]
        public class SuperannuationFundContainerResult : ISuperannuationFundContainerResult
        {
            public SuperannuationFundContainerResult()
            {
                // Starting with an empty sequence keeps ValidationResults non-null for results
                // built this way.
                ValidationResults = Enumerable.Empty<Huxley.API.Core.Validation.IValidationResult>();
            }

            public SuperannuationFundContainerResult(IEnumerable<Huxley.API.Core.Validation.IValidationResult> validationResults)
            {
                // Drops Valid results and copies the rest into a list at once, so the filter runs
                // only here. A null argument throws ArgumentNullException from Where.
                ValidationResults = validationResults.Where(x => x.Code != ValidationCodes.Valid).ToList();
            }

            #region ISuperannuationFundContainerResult Members

            public IEnumerable<Huxley.API.Core.Validation.IValidationResult> ValidationResults { get; set; }

            #endregion
        }
    }
}

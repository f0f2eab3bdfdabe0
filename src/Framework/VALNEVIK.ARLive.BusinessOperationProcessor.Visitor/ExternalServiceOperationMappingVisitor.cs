/*
 * Dispatches on the operation type of each node to one outside call, to the document service
 * client or to the operation's super client. Most answers are written back as new child operations
 * under the same node: linked-document inserts, card registrations, portal event rows, status
 * updates or a company settings update. Later visitors can then save them. A document delete adds
 * nothing, and operation types not listed are ignored.
 */
using System;
using System.Linq;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.ARLive.BusinessOperations.Operations.SmartBills;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.Trinity.SDK.Services;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>Makes the outside calls that the tree's operations carry, and adds what they answer as operations.</summary>
    public class ExternalServiceOperationMappingVisitor : ApplyVisitor<IBusinessOperation>
    {
        public override void Visit(Tree<IBusinessOperation> node)
        {
            switch (node.Item)
            {
                case DeleteTrinityDocumentBusinessOperation delete:
                    // The document id is sent in its string form, and no child records the delete.
                    new TrinityApiClient(delete.Configuration, delete.DataFileGuid).DeleteDocument(delete.DocumentId.ToString());
                    break;
                case RetrieveTrinityDocumentsBusinessOperation retrieve:
                    // Bills returns a tuple, and only its second item, the document ids as
                    // strings, is used.
                    foreach (var id in new TrinityApiClient(retrieve.Configuration, retrieve.DataFileGuid).Bills(retrieve.LastRequest).Item2)
                    {
                        // An id that does not parse as a GUID is skipped without error. Each
                        // parsed id becomes its own linked-document insert under this node.
                        if (Guid.TryParse(id, out var documentId))
                        {
                            node.AddChild(new InsertBusinessOperation<ILinkedDocument>(new LinkedDocumentEntity { DocumentId = documentId }));
                        }
                    }

                    break;
                // The guard skips the outside call entirely when there are no employees to
                // register.
                case RegisterEmployeesWithSuperBusinessOperation register when register.Employees.Count > 0:
                    // Answers without an EmployeeId add no row and leave the employees'
                    // projections unchanged.
                    foreach (var registered in register.Client().RegisterEmployees(register.Employees).Where(r => r.EmployeeId != null))
                    {
                        var registration = new LiveCardRegistrationEntity { CardId = registered.CardId, LiveSuperEmployeeId = registered.EmployeeId };
                        // Every employee in the request with the matching CardId gets this same
                        // entity as its projection, so employees sharing a card share one inserted
                        // row.
                        register.Employees.Where(e => e.CardId == registered.CardId).ToList().ForEach(e => e.LiveCardRegistrationProjection = registration);
                        node.AddChild(new InsertBusinessOperation<LiveCardRegistrationEntity>(registration));
                    }

                    break;
                case CreateSuperBatchBusinessOperation create:
                    // The batch id and status that the portal answers are stored as a new portal
                    // event row.
                    var batch = create.Client().CreateBatch(create.Batch);
                    node.AddChild(new InsertBusinessOperation<SuperPortalEventInfoEntity>(
                        new SuperPortalEventInfoEntity { SuperBatchId = batch.BatchId, StatusCode = batch.StatusCode, Status = batch.Status }));
                    break;
                case AuthoriseSuperBatchPaymentOperation authorise:
                    StoreStatus(node, authorise.BatchPayment, authorise.Client().AuthoriseBatch(authorise.BatchPayment.BatchPaymentId));
                    break;
                case UpdateReversalCompletedBusinessOperation reversal:
                    // Reversal and refresh carry only a batch payment id, so a bare
                    // SuperBatchPayment is built to carry the answered status into the update.
                    StoreStatus(node, new SuperBatchPayment { BatchPaymentId = reversal.BatchPaymentId }, reversal.Client().UpdateReversalCompleted(reversal.BatchPaymentId));
                    break;
                case SuperBatchPaymentStatusRefreshBusinessOperation refresh:
                    StoreStatus(node, new SuperBatchPayment { BatchPaymentId = refresh.BatchPaymentId }, refresh.Client().GetBatchStatus(refresh.BatchPaymentId));
                    break;
                case SuperServiceStatusBusinessOperation status:
                    // The answered service status becomes a company settings update operation
                    // under this node.
                    node.AddChild(new CompanySettingsSuperStatusUpdateBusinessOperation(status.Client().GetServiceStatus(status.ServiceName)));
                    break;
            }
        }

        /// <summary>Gives the batch payment the status that the super portal answered, and stores it on the batch's row.</summary>
        private static void StoreStatus(Tree<IBusinessOperation> node, ISuperBatchPayment batchPayment, SuperBatchStatus status)
        {
            // The status is set on the passed object before the update is queued, so the queued
            // update carries it.
            batchPayment.BatchPaymentStatus = new BatchPaymentStatus(status.StatusCode, status.Status);
            node.AddChild(new SuperPortalEventInfoUpdateBusinessOperation(batchPayment));
        }
    }
}

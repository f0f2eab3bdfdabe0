/*
 * Passes each notification request node's data file and details to the injected notification
 * service. Other nodes are ignored, and no child operation is added.
 */
using VALNEVIK.ARLive.BusinessLayer.API.Services;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>Hands the notifications of the tree to the notification service.</summary>
    public class NotificationRequestOperationVisitor : ApplyVisitor<IBusinessOperation>
    {
        private readonly INotificationService notificationService;

        public NotificationRequestOperationVisitor(INotificationService notificationService)
        {
            this.notificationService = notificationService;
        }

        public override void Visit(Tree<IBusinessOperation> node)
        {
            if (node.Item is NotificationRequestBusinessOperation request)
            {
                // There is no try block, so an exception from the service propagates out of Visit,
                // and nothing in the tree records the outcome.
                this.notificationService.SendNotifications(request.DataFileGuid, request.NotificationDetails);
            }
        }
    }
}

/*
 * Turns send-e-mail profiles into DefaultEmailSenderEntity rows and adds one insert or update
 * operation as a child of the given tree; nothing is written here.
 */
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services.BusinessObjectServices
{
    /// <summary>Adds the operations that save a send-e-mail profile (a default e-mail sender row) to a business operation tree.</summary>
    public class CompanySendEmailProfileService
    {
        public void InsertItem(Tree<IBusinessOperation> tree, ICompanySendEmailProfile item)
        {
            tree.AddChild(new InsertBusinessOperation<DefaultEmailSenderEntity>(ToEntity(item, 0)));
        }

        public void UpdateItem(Tree<IBusinessOperation> tree, ICompanySendEmailProfile toSave, ICompanySendEmailProfile current)
        {
            // The new values and the current values both become entities carrying current.Id as
            // their RecordId, so the values to save never bring an id of their own.
            tree.AddChild(new UpdateBusinessOperation<DefaultEmailSenderEntity>(ToEntity(toSave, current.Id), ToEntity(current, current.Id)));
        }

        /// <summary>
        /// A recordId of 0 marks a new row. Inserts therefore always get IsNew true, and updates
        /// get it only when current.Id is 0.
        /// </summary>
        private static DefaultEmailSenderEntity ToEntity(ICompanySendEmailProfile profile, int recordId)
        {
            return new DefaultEmailSenderEntity
            {
                IsNew = recordId == 0,
                RecordId = recordId,
                SenderName = profile.SenderName,
                SenderEmailAddress = profile.SenderEmailAddress,
                IsDefault = profile.IsDefault
            };
        }
    }
}

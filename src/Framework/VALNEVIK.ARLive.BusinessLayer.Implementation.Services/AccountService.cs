/*
 * DeleteItems adds one delete operation to the tree for each account. MapToISAPIAccount copies the
 * id, number, name and header flag from a projection into a new dynamic account.
 */
using System.Collections.Generic;
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Services.API.Entities;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    /// <summary>Adds the operations that delete accounts to a business operation tree.</summary>
    public class AccountService
    {
        public void DeleteItems(Tree<IBusinessOperation> tree, List<IAccount> items)
        {
            // Each entity carries only the record id and IsNew = false, so the row is deleted by
            // id as an existing record. Operations are added in list order.
            items.ForEach(item => tree.AddChild(new DeleteBusinessOperation<AccountEntity>(new AccountEntity { RecordId = item.Id, IsNew = false })));
        }

        public static ISAPIAccount MapToISAPIAccount(IAccountProjection projection)
        {
            // Members that are not set below keep whatever the new dynamic instance starts with.
            var account = ARLiveDynamicType<ISAPIAccount>.NewInstance();
            account.Id = projection.Id;
            account.AccountNumber = projection.AccountNumber;
            account.Name = projection.Name;
            account.IsHeader = projection.IsHeader;
            return account;
        }
    }
}

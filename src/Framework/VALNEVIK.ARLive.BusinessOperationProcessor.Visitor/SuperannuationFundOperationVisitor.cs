/*
 * Replaces, in a business operation tree, each insert or update of an ISAPISuperannuationFund with
 * the same kind of operation carrying a SuperannuationFundEntity. The entity is built from the
 * fund's Name, Abn and Usi. Nodes holding any other operation are left unchanged.
 */
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Services.API.PayrollAU.Entities;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>Turns the saves of superannuation funds into saves of their rows (a new row, or the saved fund's row).</summary>
    public class SuperannuationFundOperationVisitor : ApplyVisitor<IBusinessOperation>
    {
        /// <summary>
        /// Only the item of the visited node is replaced; the node keeps its place and children in
        /// the tree.
        /// </summary>
        public override void Visit(Tree<IBusinessOperation> node)
        {
            switch (node.Item)
            {
                case InsertBusinessOperation<ISAPISuperannuationFund> insert:
                    // Record id 0 makes Row mark the entity as a new row, so the fund is inserted.
                    node.Item = new InsertBusinessOperation<ISAPISuperannuationFund>(Row(insert.Aggregate, 0));
                    break;
                case UpdateBusinessOperation<ISAPISuperannuationFund> update:
                    // The saved original's Id makes the row update the existing record, and the
                    // original goes along unchanged.
                    node.Item = new UpdateBusinessOperation<ISAPISuperannuationFund>(Row(update.Aggregate, update.Original.Id), update.Original);
                    break;
            }
        }

        private static SuperannuationFundEntity Row(ISAPISuperannuationFund fund, int recordId)
        {
            // IsNew follows from recordId: an update whose Original.Id is 42 gives RecordId 42 and
            // IsNew false, while an insert gives RecordId 0 and IsNew true.
            return new SuperannuationFundEntity { IsNew = recordId == 0, RecordId = recordId, Name = fund.Name, Abn = fund.Abn, Usi = fund.Usi };
        }
    }
}

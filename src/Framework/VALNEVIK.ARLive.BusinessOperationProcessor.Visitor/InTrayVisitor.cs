using System;
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.ARLive.BusinessOperations.Operations.SmartBills;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.Core;
using VALNEVIK.Trinity.SDK.Services;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>
    /// Links or unlinks in-tray documents: Trinity is told whether the document has left the in-tray, and the link is
    /// saved on the document's row in the company file (the scoped LinkedDocument), which is added if the file has none.
    /// </summary>
    public class InTrayVisitor : ApplyVisitor<IBusinessOperation>
    {
        public override void Visit(Tree<IBusinessOperation> node)
        {
            if (!(node.Item is UpdateInTrayDocumentBusinessOperation update))
            {
                return;
            }

            var linkedDocument = update.LinkedDocument;
            new TrinityApiClient(update.Configuration, update.DataFileGuid).UpdateStatus(linkedDocument.DocumentId.ToString(),
                linkedDocument.BusinessEventLifecycleUid == Guid.Empty ? "received" : "linked");

            var saved = node.GetScopedValue<ScopedValues, ILinkedDocument>(ScopedValues.LinkedDocument, false);
            var entity = new LinkedDocumentEntity
            {
                RecordId = saved?.Id ?? 0,
                IsNew = saved == null,
                DocumentId = linkedDocument.DocumentId,
                BusinessEventLifecycleUid = linkedDocument.BusinessEventLifecycleUid
            };
            node.AddChild(saved == null
                ? (IBusinessOperation)new InsertBusinessOperation<ILinkedDocument>(entity)
                : new UpdateBusinessOperation<ILinkedDocument>(entity, saved));
        }
    }
}

using System;
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.ARLive.BusinessOperations.Operations.SmartBills;
using VALNEVIK.Huxley.API.Entities;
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
                    new TrinityApiClient(delete.Configuration, delete.DataFileGuid).DeleteDocument(delete.DocumentId.ToString());
                    break;
                case RetrieveTrinityDocumentsBusinessOperation retrieve:
                    foreach (var id in new TrinityApiClient(retrieve.Configuration, retrieve.DataFileGuid).Bills(retrieve.LastRequest).Item2)
                    {
                        if (Guid.TryParse(id, out var documentId))
                        {
                            node.AddChild(new InsertBusinessOperation<ILinkedDocument>(new LinkedDocumentEntity { DocumentId = documentId }));
                        }
                    }

                    break;
            }
        }
    }
}

/*
 * Keeps the pay run document as JSON in a single PayRunDocumentEntity. Each insert first queues
 * the delete of the saved one, and loading deserializes the saved content into a
 * PayRunDocumentOperation. Deleting and loading both read the saved document from the scope, and
 * they add nothing when there is none.
 */
using System.Text.Json;
using VALNEVIK.ARLive.BusinessOperations;
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    /// <summary>Parks a pay run in progress as the company file's one pay run document, loads it back and discards it.</summary>
    public class PayRunDocumentService
    {
        /// <summary>
        /// One options instance with the dynamic type converter serves both serializing and
        /// deserializing, so content written by InsertItem reads back in LoadPayRunDocument.
        /// </summary>
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Converters = { new DynamicTypeJsonConverter() } };

        public Tree<IBusinessOperation> InsertItem(Tree<IBusinessOperation> tree, IPayRunDocument payRunDocument)
        {
            // Queuing the delete before the insert replaces the saved document instead of adding a
            // second one.
            tree = this.DeletePayRunDocument(tree);
            tree.AddChild(new InsertBusinessOperation<PayRunDocumentEntity>(new PayRunDocumentEntity { Content = JsonSerializer.Serialize(payRunDocument, Options) }));
            return tree;
        }

        public Tree<IBusinessOperation> DeletePayRunDocument(Tree<IBusinessOperation> tree)
        {
            var saved = GetSaved(tree);
            if (saved != null)
            {
                // Only the record id and IsNew = false are set; that is all the delete is given to
                // find the saved row.
                tree.AddChild(new DeleteBusinessOperation<PayRunDocumentEntity>(new PayRunDocumentEntity { RecordId = saved.Id, IsNew = false }));
            }

            return tree;
        }

        public Tree<IBusinessOperation> LoadPayRunDocument(Tree<IBusinessOperation> tree)
        {
            var saved = GetSaved(tree);
            if (saved != null)
            {
                tree.AddChild(new PayRunDocumentOperation(JsonSerializer.Deserialize<IPayRunDocument>(saved.Content, Options)));
            }

            return tree;
        }

        public Tree<IBusinessOperation> CheckForSavedPayRunDocument(Tree<IBusinessOperation> tree)
        {
            // Checking is the same as loading: a saved document yields a PayRunDocumentOperation,
            // and none yields no child.
            return this.LoadPayRunDocument(tree);
        }

        private static IPayRunDocumentProjection GetSaved(Tree<IBusinessOperation> tree)
        {
            // The result may be null, and callers take null as no saved document.
            return tree.GetScopedValue<ScopedValues, IPayRunDocumentProjection>(ScopedValues.PayRunDocumentProjection, false);
        }
    }
}

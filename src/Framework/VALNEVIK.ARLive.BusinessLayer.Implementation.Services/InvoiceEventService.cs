using System;
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    /// <summary>Adds the operations that record and edit an invoice event (a sale or a purchase bill) to a business operation tree.</summary>
    public abstract class InvoiceEventService<T> where T : class
    {
        public void InsertItem(Tree<IBusinessOperation> tree, T item)
        {
            tree.AddChild(new InsertBusinessOperation<T>(item));
        }

        /// <summary>Edits a saved event; original is its saved version, null when the event is not in the company file.</summary>
        public void UpdateItem(Tree<IBusinessOperation> tree, T item, T original)
        {
            if (original == null)
            {
                throw new ArgumentException("The " + typeof(T).Name + " to update is not in the company file", nameof(original));
            }

            tree.AddChild(new UpdateBusinessOperation<T>(item, original));
        }
    }
}

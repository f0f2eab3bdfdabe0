using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Services.API.Events;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    /// <summary>Adds the operations that record a cash event, or edit the saved one, to a business operation tree.</summary>
    public abstract class CashEventService<T>
    {
        public void InsertItem(Tree<IBusinessOperation> tree, T item)
        {
            tree.AddChild(new InsertBusinessOperation<T>(item));
        }

        public void UpdateItem(Tree<IBusinessOperation> tree, T item, T savedItem)
        {
            tree.AddChild(new UpdateBusinessOperation<T>(item, savedItem));
        }
    }

    public class CashReceiptService : CashEventService<ISAPICashReceiptEvent>
    {
    }

    public class CashPaymentService : CashEventService<ISAPICashPaymentEvent>
    {
    }
}

using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Services.API.PayrollAU.Entities;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services.BusinessObjectServices
{
    /// <summary>Adds the saves of a superannuation fund, new or over its saved version, to a business operation tree.</summary>
    public class SuperannuationFundService
    {
        public void InsertItem(Tree<IBusinessOperation> tree, ISAPISuperannuationFund item)
        {
            tree.AddChild(new InsertBusinessOperation<ISAPISuperannuationFund>(item));
        }

        public void UpdateItem(Tree<IBusinessOperation> tree, ISAPISuperannuationFund item, ISAPISuperannuationFund savedItem)
        {
            tree.AddChild(new UpdateBusinessOperation<ISAPISuperannuationFund>(item, savedItem));
        }
    }
}

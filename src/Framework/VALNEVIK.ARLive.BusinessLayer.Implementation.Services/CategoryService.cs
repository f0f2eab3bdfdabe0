using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Services.API.Entities;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    /// <summary>Adds the operations that save a category, new or over its saved version, to a business operation tree.</summary>
    public class CategoryService
    {
        public void InsertItem(Tree<IBusinessOperation> tree, ISAPICategory item)
        {
            tree.AddChild(new InsertBusinessOperation<ISAPICategory>(new CategoryEntity { Name = item.Name }));
        }

        public void UpdateItem(Tree<IBusinessOperation> tree, ISAPICategory item, ISAPICategory savedItem)
        {
            tree.AddChild(new UpdateBusinessOperation<ISAPICategory>(new CategoryEntity { RecordId = savedItem.Id, IsNew = false, Name = item.Name }, savedItem));
        }
    }
}

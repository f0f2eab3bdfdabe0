using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.ARLive.QueryRepository.Utilities;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    /// <summary>Adds the operations that save a company default form, new or over the saved form of its type, to a business operation tree.</summary>
    public class CompanyDefaultFormService
    {
        public ICompanyDefaultForm GetNewItem()
        {
            return new CompanyDefaultFormEntity();
        }

        public void InsertItem(Tree<IBusinessOperation> tree, ICompanyDefaultForm item)
        {
            tree.AddChild(new InsertBusinessOperation<ICompanyDefaultForm>(new CompanyDefaultFormEntity { FormType = item.FormType, FormName = item.FormName }));
        }

        public void UpdateItem(Tree<IBusinessOperation> tree, ICompanyDefaultForm item, ICompanyDefaultForm savedItem)
        {
            var entity = new CompanyDefaultFormEntity { RecordId = savedItem.Id, IsNew = false, FormType = item.FormType, FormName = item.FormName };
            tree.AddChild(new UpdateBusinessOperation<ICompanyDefaultForm>(entity, savedItem));
        }

        /// <summary>The name of the company's default form of the type, from the forms in the tree's scope; null when there is none.</summary>
        public string GetCompanyDefaultFormByFormType(Tree<IBusinessOperation> tree, CompanyDefaultFormType formType)
        {
            return tree.GetScopedValue<ScopedValues, IDictionary<int, ICompanyDefaultFormProjection>>(ScopedValues.AllCompanyDefaultForms).Values
                .FirstOrDefault(f => f.FormType == formType)?.FormName;
        }
    }
}

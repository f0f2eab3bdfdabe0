/*
 * Reads company default forms, either all of them keyed by record id or a newly built copy of the
 * one for a given form type.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class CompanyDefaultFormQueryRepository
    {
        public IDictionary<int, ICompanyDefaultFormProjection> GetAll(IExecutionContext executionContext)
        {
            return executionContext.Connection.Table<CompanyDefaultFormEntity>().ToDictionary(e => e.RecordId, e => (ICompanyDefaultFormProjection)e);
        }

        /// <summary>A copy of the saved default form of the type, to edit; null when there is none.</summary>
        public ICompanyDefaultForm GetByFormType(IExecutionContext executionContext, CompanyDefaultFormType formType)
        {
            return executionContext.Connection.Table<CompanyDefaultFormEntity>()
                .Where(e => e.FormType == formType)
                .Select(e => new CompanyDefaultFormEntity { RecordId = e.RecordId, IsNew = false, FormType = e.FormType, FormName = e.FormName })
                .FirstOrDefault();
        }
    }
}

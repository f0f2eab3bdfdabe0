using System;
using System.Collections.Generic;
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.ARLive.QueryRepository.API.Repositories
{
    public interface ILinkedDocumentQueryRepository
    {
        IList<ILinkedDocument> GetUnlinkedDocuments(IExecutionContext executionContext);

        ILinkedDocument GetLinkedDocumentByDocumentId(IExecutionContext executionContext, Guid documentId);
    }

    public interface ICompanySettingsQueryRepository
    {
        ICompanySettingsProjection GetCompanySettings(IExecutionContext executionContext);
    }
}

/*
 * Read-only queries for linked documents. Each method creates a new LinkedDocumentQueryRepository,
 * passes it the caller's execution context and returns its result unchanged.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.ARLive.Services.QueryServices.SmartBills
{
    public class LinkedDocumentQueryService : ILinkedDocumentQueryService
    {
        /// <summary>
        /// A repository is created per call, so the service keeps no state between calls.
        /// </summary>
        public IList<ILinkedDocument> GetUnlinkedDocuments(IExecutionContext executionContext)
        {
            var linkedDocumentQueryRepository = new LinkedDocumentQueryRepository();

            return linkedDocumentQueryRepository.GetUnlinkedDocuments(executionContext);
        }

        /// <summary>
        /// fromDate is passed straight through; this method applies no date bound of its own.
        /// </summary>
        public IList<ILinkedDocument> GetLinkedDocumentsFromDate(IExecutionContext executionContext, DateTime fromDate)
        {
            var linkedDocumentQueryRepository = new LinkedDocumentQueryRepository();

            return linkedDocumentQueryRepository.GetLinkedDocumentsFromDate(executionContext, fromDate);
        }

        /// <summary>
        /// Returns whatever the repository gives for this document id, with no further checks here.
        /// </summary>
        public ILinkedDocument GetLinkedDocumentByDocumentId(IExecutionContext executionContext, Guid documentId)
        {
            var queryRepository = new LinkedDocumentQueryRepository();
            return queryRepository.GetLinkedDocumentByDocumentId(executionContext, documentId);
        }

        /// <summary>
        /// Same pattern, looking the document up by its event lifecycle uid instead.
        /// </summary>
        public ILinkedDocument GetLinkedDocumentByEventLifecycleUid(IExecutionContext executionContext, Guid eventLifecycleUid)
        {
            var linkedDocumentQueryRepository = new LinkedDocumentQueryRepository();
            return linkedDocumentQueryRepository.GetLinkedDocumentByEventLifecycleUid(executionContext, eventLifecycleUid);
        }
    }
}

/*
 * Reads linked documents and filters them as objects in memory. An empty Guid in
 * BusinessEventLifecycleUid marks a document that is linked to no business event. The methods
 * select by that mark, by last-modified date, by document id or by lifecycle uid, and each one
 * re-reads the table through Documents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.QueryRepository.API.Repositories;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class LinkedDocumentQueryRepository : ILinkedDocumentQueryRepository
    {
        /// <summary>The documents that wait in the in-tray: linked to no business event.</summary>
        public IList<ILinkedDocument> GetUnlinkedDocuments(IExecutionContext executionContext)
        {
            return Documents(executionContext).Where(d => d.BusinessEventLifecycleUid == Guid.Empty).ToList();
        }

        /// <summary>The documents linked to a business event, last changed on or after the date.</summary>
        public IList<ILinkedDocument> GetLinkedDocumentsFromDate(IExecutionContext executionContext, DateTime fromDate)
        {
            return Documents(executionContext).Where(d => d.BusinessEventLifecycleUid != Guid.Empty && d.LastModified >= fromDate).ToList();
        }

        /// <summary>
        /// Returns null when no document has the id; if several do, the first in table order wins.
        /// </summary>
        public ILinkedDocument GetLinkedDocumentByDocumentId(IExecutionContext executionContext, Guid documentId)
        {
            return Documents(executionContext).FirstOrDefault(d => d.DocumentId == documentId);
        }

        /// <summary>
        /// Passing Guid.Empty returns the first unlinked document, not null.
        /// </summary>
        public ILinkedDocument GetLinkedDocumentByEventLifecycleUid(IExecutionContext executionContext, Guid eventLifecycleUid)
        {
            return Documents(executionContext).FirstOrDefault(d => d.BusinessEventLifecycleUid == eventLifecycleUid);
        }

        /// <summary>
        /// Returning IEnumerable makes the filters above run as LINQ to Objects over the table's
        /// rows.
        /// </summary>
        private static IEnumerable<ILinkedDocument> Documents(IExecutionContext executionContext)
        {
            return executionContext.Connection.Table<LinkedDocumentEntity>();
        }
    }
}

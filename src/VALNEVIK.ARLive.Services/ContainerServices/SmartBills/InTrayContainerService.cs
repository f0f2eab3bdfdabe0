/*
 * Synchronises the locally stored set of linked in-tray document ids with the bill ids Trinity
 * reports, then fetches metadata for the result. GetInTrayDocuments reads the local records and
 * the last-request date, asks Trinity for bills since that date, and deletes local records Trinity
 * no longer lists. It then inserts records for ids only Trinity has and passes the combined ids to
 * TrinityMetadataService, keeping documents with status "received". Database writes go through the
 * delete, insert and last-updated delegates, which by default commit an LLBLGen unit of work on
 * the context's connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.API.Container.Services;
using VALNEVIK.ARLive.BusinessLayer.API.Exceptions;
using VALNEVIK.ARLive.BusinessLayer.API.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SmartBills;
using VALNEVIK.ARLive.DatabaseOperations.LLBLGen;
using VALNEVIK.ARLive.QueryRepository.API.Repositories;
using VALNEVIK.ARLive.QueryRepository.Repositories;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using VALNEVIK.Huxley.Utilities.State;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories;
using VALNEVIK.Huxley.DataAccessLayer.Utilities;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Trinity.SDK.Services;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.ARLive.Services.ContainerServices.SmartBills
{
    public class InTrayContainerService : IInTrayContainerService
    {
        private readonly ILinkedDocumentService _linkedDocumentService;
        private readonly ILinkedDocumentQueryRepository _linkedDocumentQuery;
        private readonly Func<VALNEVIK.Trinity.SDK.ITrinityConfiguration, Guid, ITrinityApiClient> _trinityApiFactory;
        private readonly ICompanySettingsQueryRepository _companySettings;
        private readonly Func<IExecutionContext, int, DateTime?, bool> _fnSetLastUpdated;
        private readonly Func<IExecutionContext, int, bool> _fnDelete;
        private readonly Func<IExecutionContext, Guid, bool> _fnInsert;
        private readonly ILogger _logger = VALNEVIK.Huxley.VersionIndependent.Utilities.Logging.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Every dependency is optional and null selects the concrete default. Tests can therefore
        /// replace the repositories, the Trinity client factory and each of the three
        /// database-write delegates separately.
        /// </summary>
        public InTrayContainerService(ILinkedDocumentService linkedDocumentService = null, 
            ILinkedDocumentQueryRepository linkedDocumentQuery = null, 
            ICompanySettingsQueryRepository companySettings = null, 
            Func<VALNEVIK.Trinity.SDK.ITrinityConfiguration, Guid, ITrinityApiClient> trinityApiFactory = null,
            Func<IExecutionContext, int, DateTime?, bool> fnSetLastUpdated = null,
            Func<IExecutionContext, int, bool> fnDelete = null,
            Func<IExecutionContext, Guid, bool> fnInsert = null)
        {
            _linkedDocumentService = linkedDocumentService ?? new LinkedDocumentService();
            _linkedDocumentQuery = linkedDocumentQuery ?? new LinkedDocumentQueryRepository();
            _trinityApiFactory = trinityApiFactory ?? GetClient;
            _companySettings = companySettings ?? new CompanySettingsQueryRepository();
            _fnSetLastUpdated = fnSetLastUpdated ?? SetLastUpdated;
            _fnDelete = fnDelete ?? Delete;
            _fnInsert = fnInsert ?? Insert;
        }    

        private static ITrinityApiClient GetClient(VALNEVIK.Trinity.SDK.ITrinityConfiguration config, Guid cdf)
        {
            return new TrinityApiClient(config, cdf);
        }

        /// <summary>
        /// Runs the full synchronisation, so counting also deletes and inserts linked-document
        /// records and may write the last-request setting.
        /// </summary>
        public int GetInTrayDocumentsCount(IExecutionContext context)
        {
            return GetInTrayDocuments(context).Documents.Count;
        }

        public IGetInTrayDocumentsResponse GetInTrayDocuments(IExecutionContext context)
        {
            // Local keys are Guid.ToString output in lower-case hyphenated form. They match remote
            // ids only when Trinity returns ids in that same form. Duplicate local rows are
            // deleted while this dictionary is built.
            IDictionary<string, Guid> unlinkedLocal = SafeGetDictionary(context, _linkedDocumentQuery.GetUnlinkedDocuments(context));
            ICompanySettingsProjection settings = _companySettings.GetCompanySettings(context);
            DateTime? startDate = settings.SmartBillsLastRequest;
            var trinityConfiguration = _linkedDocumentService.GetTrinityConfiguration(context);

            var trinityApi = _trinityApiFactory(trinityConfiguration, context?.Licence?.DataFileGuid ?? Guid.Empty);
            // Item2 of the Bills result holds the id strings. Repeated and unparsable ids are
            // dropped.
            IDictionary<string, Guid> unlinkedRemote = SafeGetDictionary(trinityApi.Bills(startDate).Item2);

            //Anything that isnt remote we know has been shipped OK, so we don't need to store it any more
            foreach (var item in unlinkedLocal.Where(item =>
                     {
                         // This predicate has side effects: an id missing remotely is deleted from
                         // the database here. It joins the removal list only when the delete
                         // reports success, so after a failed delete the id stays in unlinkedLocal
                         // and is requested again below.
                         bool remove = !unlinkedRemote.ContainsKey(item.Key);
                         if (!remove) return false;
                         // The lookup sits outside the try, so an exception from it propagates
                         // without the log entry below.
                         int primaryKey = _linkedDocumentQuery.GetLinkedDocumentByDocumentId(context, item.Value).Id;
                         try
                         {
                             remove &= _fnDelete(context, primaryKey);
                         }
                         catch (Exception e)
                         {
                             _logger.ErrorException($"Error deleting linked document with record ID {primaryKey}", e);
                             // Rethrowing aborts the whole sync. The default delete reports commit
                             // failures as false rather than throwing.
                             throw;
                         }
                         return remove;
                     }).ToList())
            {
                // ToList runs every deletion before this loop starts. Otherwise, removing entries
                // from unlinkedLocal while it is being enumerated would throw
                // InvalidOperationException.
                unlinkedLocal.Remove(item);
            }

            //Store the denormalised values locally
            foreach (string key in unlinkedLocal.Keys)
                unlinkedRemote.Remove(key);

            // The setting is written only when Trinity reported at least one id not held locally.
            // The value written is startDate, the value read at the start of this call.
            if(unlinkedRemote.Any()) _fnSetLastUpdated(context, settings.Id, startDate);
            // Each new remote id gets a local record. These ids are requested below whether or not
            // their insert succeeded.
            foreach (Guid guid in unlinkedRemote.Values)
                _fnInsert(context, guid);

            //We have synchronised our set of linked documents - so use what we need from them to obtain in-tray documents
            var response = new GetInTrayDocumentsResponse();
            // After the removals above, the two key sets share no id, so each id is requested
            // once. For example, local {A,B} and remote {B,C}, where A is gone remotely, become
            // local {B} and remote {C}, and the request is {B,C}.
            var documents = new TrinityMetadataService(_linkedDocumentService, _trinityApiFactory).GetInTrayDocuments(context, unlinkedLocal.Keys.Concat(unlinkedRemote.Keys));
            // Only documents whose status is exactly "received" are returned. The metadata error
            // flag is copied through unchanged.
            response.Documents.AddRange(documents.Documents.Where(d => d.Status == "received"));
            response.ErrorGettingDocumentMetadata = documents.ErrorGettingDocumentMetadata;
            return response;
        }

        /// <summary>
        /// The first row seen for each DocumentId is kept and each later duplicate is deleted by
        /// its own Id. For example, rows 7 then 9 with the same DocumentId keep 7 and delete 9.
        /// </summary>
        private IDictionary<string, Guid> SafeGetDictionary(IExecutionContext context, IEnumerable<ILinkedDocument> documents)
        {
            var result = new Dictionary<string, Guid>();
            foreach (ILinkedDocument doc in documents)
            {
                string key = doc.DocumentId.ToString();
                if (result.ContainsKey(key)) 
                {
                    _fnDelete(context, doc.Id);
                    continue;
                }
                result.Add(key, doc.DocumentId);
            }

            return result;
        }

        /// <summary>
        /// Keeps the first copy of each id string and silently skips strings that Guid.TryParse
        /// rejects. Keys stay exactly as sent, so two differently formatted strings for one Guid
        /// become separate entries.
        /// </summary>
        private static IDictionary<string, Guid> SafeGetDictionary(IEnumerable<string> list)
        {
            var result = new Dictionary<string, Guid>();
            foreach (string id in list)
            {
                if (result.ContainsKey(id)) continue;
                if (Guid.TryParse(id, out Guid item))
                {
                    result.Add(id, item);
                }
            }

            return result;
        }

        /// <summary>
        /// Queues a direct update of the SmartBills last-request field on the settings row
        /// identified by settingsId, then commits it like the other writes.
        /// </summary>
        private bool SetLastUpdated(IExecutionContext context, int settingsId, DateTime? lastUpdated)
        {
            var setLastUpdated = new UpdateCompanySettingsSmartBillsLastRequestDatabaseOperation(settingsId, lastUpdated);
            var uow = new UnitOfWork2();
            uow.AddUpdateEntitiesDirectlyCall(setLastUpdated.GetUpdatedEntity(), setLastUpdated.UpdateFilter());
            return Commit(context, uow);
        }

        /// <summary>
        /// Saves a new linked-document row for the given Guid.
        /// </summary>
        private bool Insert(IExecutionContext context, Guid guid)
        {
            var uow = new UnitOfWork2();
            uow.AddForSave(new LinkedDocumentEntity { BusinessEventLifecycleUid = Guid.Empty, DocumentId = guid });
            return Commit(context, uow);
        }

        /// <summary>
        /// Opens a ConnectionScope on the context's connection and commits through a HuxleyAdapter,
        /// disposing both. Any exception is logged and returned as false, so callers see a failure
        /// only through the return value.
        /// </summary>
        private bool Commit(IExecutionContext context, IUnitOfWorkCore unitOfWork)
        {
            try{
                using (var scope = new ConnectionScope(context.Connection))
                {
                    using (var adapter = new HuxleyAdapter(scope.DbConnection))
                    {
                        adapter.Commit(unitOfWork);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                _logger.ErrorException("Unable to commit changes to the database", e);
                return false;
            }
        }

        private bool Delete(IExecutionContext context, int recordId)
        {
            var uow = new UnitOfWork2();
            // Only RecordId is set, identifying the row to delete.
            uow.AddForDelete(new LinkedDocumentEntity {RecordId = recordId});
            return Commit(context, uow);
        }
    }
}

/*
 * Turns company preferences into a CompanyPreferencesEntity and adds an insert or update operation
 * for it to the given operation tree; it writes nothing itself. ToEntity copies only the two
 * timesheet fields, and the record id it receives decides whether the entity counts as new.
 */
using VALNEVIK.ARLive.BusinessOperations.Operations;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    /// <summary>Adds the operations that save the company preferences (the file's one preferences row) to a business operation tree.</summary>
    public class PreferencesService
    {
        /// <summary>
        /// A new row gets record id 0, which ToEntity marks as new.
        /// </summary>
        public void InsertItem(Tree<IBusinessOperation> tree, IIntCompanyPreferences item)
        {
            tree.AddChild(new InsertBusinessOperation<CompanyPreferencesEntity>(ToEntity(item, 0)));
        }

        public void UpdateItem(Tree<IBusinessOperation> tree, IIntCompanyPreferences updated, IIntCompanyPreferences previous)
        {
            // Both entities take the previous row's id, so the update targets the saved row; the
            // previous values go along as the second entity.
            tree.AddChild(new UpdateBusinessOperation<CompanyPreferencesEntity>(ToEntity(updated, previous.Id), ToEntity(previous, previous.Id)));
        }

        private static CompanyPreferencesEntity ToEntity(IIntCompanyPreferences preferences, int recordId)
        {
            return new CompanyPreferencesEntity
            {
                IsNew = recordId == 0,
                RecordId = recordId,
                UseTimesheets = preferences.UseTimesheets,
                UseTimesheetsWeekStarts = preferences.UseTimesheetsWeekStarts
            };
        }
    }
}

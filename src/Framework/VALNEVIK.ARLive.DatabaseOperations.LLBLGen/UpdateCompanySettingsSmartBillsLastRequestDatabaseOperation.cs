/*
 * Carries an update of one column: GetUpdatedEntity gives the new value and UpdateFilter selects
 * the company settings row by its RecordId.
 */
using System;
using SD.LLBLGen.Pro.ORMSupportClasses;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.ARLive.DatabaseOperations.LLBLGen
{
    /// <summary>Sets CompanySettings.SmartBillsLastRequest, and nothing else, on the company settings row.</summary>
    public class UpdateCompanySettingsSmartBillsLastRequestDatabaseOperation : IDatabaseCommandOperation
    {
        private readonly int companySettingsId;
        private readonly DateTime? lastRequest;

        public UpdateCompanySettingsSmartBillsLastRequestDatabaseOperation(int companySettingsId, DateTime? lastRequest)
        {
            this.companySettingsId = companySettingsId;
            this.lastRequest = lastRequest;
        }

        public IEntity2 GetUpdatedEntity()
        {
            var entity = new CompanySettingsEntity();
            // Only this field is set, so an update built from the entity changes
            // SmartBillsLastRequest alone; a null lastRequest is also set as the new value.
            entity.SetNewFieldValue(nameof(CompanySettingsEntity.SmartBillsLastRequest), this.lastRequest);
            return entity;
        }

        public IRelationPredicateBucket UpdateFilter()
        {
            // Matches the row whose RecordId equals the id given.
            return new RelationPredicateBucket(new FieldCompareValuePredicate(nameof(CompanySettingsEntity.RecordId), this.companySettingsId));
        }
    }
}

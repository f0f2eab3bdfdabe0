/*
 * Sets the company property named by the MigratingSuperannuationGuarantee2022 description to the
 * flag's text, through the base property update.
 */
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Extensions;

namespace VALNEVIK.ARLive.BusinessOperations
{
    /// <summary>Records that the 2022 superannuation guarantee migration has been done.</summary>
    public class UpdateCompanyPropertiesMigratingSuperannuationGuarantee2022BusinessOperations : CompanyPropertyUpdateBusinessOperation
    {
        /// <summary>
        /// bool.ToString gives "True" or "False", which is the text stored.
        /// </summary>
        public UpdateCompanyPropertiesMigratingSuperannuationGuarantee2022BusinessOperations(bool migrated)
            : base(KnownCompanyProperty.MigratingSuperannuationGuarantee2022.GetEnumDescription(), migrated.ToString())
        {
        }
    }
}

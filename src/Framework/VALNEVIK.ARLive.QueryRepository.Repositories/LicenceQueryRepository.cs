/*
 * Builds a licence projection that carries only the data file GUID of the execution context's
 * licence.
 */
using VALNEVIK.ARLive.API;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.ARLive.QueryRepository.Repositories
{
    public class LicenceQueryRepository
    {
        public ILicenceProjection GetLicence(IExecutionContext executionContext)
        {
            var licence = ARLiveDynamicType<ILicenceProjection>.NewInstance();
            // When the context has no licence, the null-conditional leaves DataFileGuid null.
            licence.DataFileGuid = executionContext.Licence?.DataFileGuid;
            return licence;
        }
    }
}

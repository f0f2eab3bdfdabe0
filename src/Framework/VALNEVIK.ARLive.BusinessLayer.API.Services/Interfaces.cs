using VALNEVIK.ARLive.API;
using VALNEVIK.Trinity.SDK;

namespace VALNEVIK.ARLive.BusinessLayer.API.Services
{
    public interface ILinkedDocumentService
    {
        ITrinityConfiguration GetTrinityConfiguration(IExecutionContext executionContext);
    }
}

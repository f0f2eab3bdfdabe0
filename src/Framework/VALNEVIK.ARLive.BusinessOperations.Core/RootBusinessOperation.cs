/*
 * Carries no data. The database tree builder maps it to a root only when its node has no parent,
 * and otherwise to nothing.
 */
using VALNEVIK.Huxley.API.Operations;

namespace VALNEVIK.ARLive.BusinessOperations.Core
{
    public class RootBusinessOperation : IBusinessOperation
    {
    }
}

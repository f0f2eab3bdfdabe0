// Namespaces that first-commit files import and in which no type they use lives.
namespace VALNEVIK.ARLive.API.ValueTypes { }
namespace VALNEVIK.ARLive.Dynamic.Schemas { }
namespace VALNEVIK.ARLive.PayrollEngine { }
namespace VALNEVIK.ARLive.BusinessOperations.Operations.Query { }
namespace VALNEVIK.Huxley.IAPI.OperationProcessor.Core { }
namespace VALNEVIK.Huxley.IAPI.Projection { }
namespace VALNEVIK.Huxley.IAPI.Utilities { }
namespace VALNEVIK.Huxley.IAPI.Utilities.Extensions { }
namespace VALNEVIK.Huxley.API.Core { }
namespace VALNEVIK.Huxley.Domain { }
namespace VALNEVIK.Huxley.Utilities { }
namespace VALNEVIK.Huxley.API.Configuration { }
namespace VALNEVIK.Huxley.API.ApplicationServices.Container { }
namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities { }
namespace VALNEVIK.ARLive.BusinessLayer.API.Exceptions { }
namespace VALNEVIK.Huxley.Utilities.State { }

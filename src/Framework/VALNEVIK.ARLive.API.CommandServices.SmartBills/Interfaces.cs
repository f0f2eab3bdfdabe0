/*
 * Declares the linked-document command services. The insert, update, delete and retrieve commands
 * all take the same container, which holds one linked document, and each returns a plain container
 * result that carries its validation results.
 */
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.ARLive.API.CommandServices.SmartBills
{
    public interface ILinkedDocumentContainer : IObjectContainer
    {
        ILinkedDocument LinkedDocument { get; set; }
    }

    public interface IInsertLinkedDocumentCommandService : IContainerService<ILinkedDocumentContainer, IContainerResult>
    {
    }

    public interface IUpdateLinkedDocumentCommandService : IContainerService<ILinkedDocumentContainer, IContainerResult>
    {
    }

    public interface IDeleteLinkedDocumentCommandService : IContainerService<ILinkedDocumentContainer, IContainerResult>
    {
    }

    public interface IRetrieveTrinityDocumentsCommandService : IContainerService<ILinkedDocumentContainer, IContainerResult>
    {
    }
}

using System.Collections.Generic;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.ARLive.API.Container.Services
{
    public interface IRecordJournalContainerResult : IContainerResult
    {
        IEnumerable<int> RecordJournalIds { get; set; }

        int UpdatedRecordJournalId { get; set; }
    }

    public interface IRecordJournalContainerService : IContainerService<IRecordJournalContainer, IRecordJournalContainerResult>
    {
    }

    public interface IReceiveMoneyContainerResult : IContainerResult
    {
        int? UpdatedCashReceiptId { get; set; }

        string LastCreatedEventId { get; set; }
    }

    public interface IReceiveMoneyContainerService : IContainerService<IReceiveMoneyContainer, IReceiveMoneyContainerResult>
    {
    }

    public interface ISpendMoneyContainerResult : IContainerResult
    {
        System.Guid? UpdatedCashPaymentUid { get; set; }

        int? UpdatedCashPaymentId { get; set; }

        string LastCreatedEventId { get; set; }

        System.Guid? LifecycleUID { get; set; }
    }

    public interface ISpendMoneyContainerService : IContainerService<ISpendMoneyContainer, ISpendMoneyContainerResult>
    {
    }

    public interface ISaleEventContainerResult : IContainerResult
    {
        int SavedSaleId { get; set; }

        int? SavedCardId { get; set; }

        string SavedEventId { get; set; }

        System.Guid? SavedUid { get; set; }
    }

    public interface ISaleEventContainerService : IContainerService<ISaleEventContainer, ISaleEventContainerResult>
    {
    }

    public interface IPurchaseBillEventContainerResult : IContainerResult
    {
        int SavedPurchaseId { get; set; }

        int? SavedCardId { get; set; }

        string SavedEventId { get; set; }

        System.Guid SavedLifecycleUid { get; set; }

        System.Guid SavedUid { get; set; }
    }

    public interface IPurchaseBillEventContainerService : IContainerService<IPurchaseBillContainer, IPurchaseBillEventContainerResult>
    {
    }
}

using System.Collections.Generic;
using VALNEVIK.ARLive.API.Container.Services.Base;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public interface IRecordJournalContainer : IObjectContainer
    {
        IEnumerable<IGeneralAccountingEvent> GeneralAccountingEventList { get; set; }
    }

    public interface IReceiveMoneyContainer : IObjectContainer
    {
        ICashReceiptEvent CashReceiptEvent { get; set; }

        bool IsReadyForReconciliation { get; set; }

        bool IsInEditTemplateMode { get; set; }
    }

    public interface ISpendMoneyContainer : IObjectContainer
    {
        ICashPaymentEvent CashPaymentEvent { get; set; }

        bool IsReadyForReconciliation { get; set; }

        bool IsInEditTemplateMode { get; set; }
    }

    public interface ISaleEventContainer : IObjectContainer
    {
        ISaleEvent SaleEvent { get; set; }

        bool IsInEditTemplateMode { get; set; }
    }

    public interface IPurchaseBillContainer : IObjectContainer
    {
        IPurchaseEvent PurchaseEvent { get; set; }

        /// <summary>The supplier's business number read from the bill, stored on the supplier's card.</summary>
        string OcrAbn { get; set; }

        bool IsInEditTemplateMode { get; set; }
    }
}

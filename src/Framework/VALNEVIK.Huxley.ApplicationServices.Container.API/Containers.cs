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

    public interface IAccountContainer : IObjectContainer
    {
        List<IAccount> AccountList { get; set; }

        bool IgnoreHeaderAccountDeleteRegisterValuesRule { get; set; }
    }

    public interface ICategoryContainer : IObjectContainer
    {
        VALNEVIK.Huxley.Services.API.Entities.ISAPICategory Category { get; set; }
    }

    public interface ICompanyDefaultFormContainer : IObjectContainer
    {
        ICompanyDefaultForm CompanyDefaultForm { get; set; }
    }

    public interface IIdentifierSequenceContainer : IObjectContainer
    {
    }

    public interface IRollbackFinancialYearContainer : IObjectContainer
    {
    }

    public interface IProfitSplitContainer : IObjectContainer
    {
        VALNEVIK.Huxley.API.Entities.ProfitSplit.IProfitSplit ProfitSplit { get; set; }
    }
}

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

    public interface IAccountContainerResult : IContainerResult
    {
    }

    public interface ICategoryDetailContainerResult : IContainerResult
    {
    }

    public interface ICategoryDetailContainerService : IContainerService<ICategoryContainer, ICategoryDetailContainerResult>
    {
    }

    public interface ICompanyDefaultFormContainerResult : IContainerResult
    {
    }

    public interface ICompanyDefaultFormContainerService : IContainerService<ICompanyDefaultFormContainer, ICompanyDefaultFormContainerResult>
    {
        string GetCompanyDefaultFormByFormType(IExecutionContext executionContext, VALNEVIK.Huxley.API.Enums.CompanyDefaultFormType formType);

        ICompanyDefaultFormContainerResult SetCompanyDefaultFormByFormType(IExecutionContext executionContext, VALNEVIK.Huxley.API.Enums.CompanyDefaultFormType formType, string formName);
    }

    public interface IIdentifierSequenceContainerResult : IContainerResult
    {
        IEnumerable<VALNEVIK.Huxley.API.Projections.IIdentifierSequenceProjection> IdentifierSequences { get; set; }
    }

    public interface IIdentifierSequenceContainerService : IContainerService<IIdentifierSequenceContainer, IIdentifierSequenceContainerResult>
    {
        IEnumerable<VALNEVIK.Huxley.API.Projections.IIdentifierSequenceProjection> GetAllSequences(IExecutionContext executionContext);
    }

    public interface IStartNewFinancialYearContainer : IObjectContainer
    {
        /// <summary>The last month (1-12) of the financial year that is closed, and of the years after it.</summary>
        int LastMonth { get; set; }
    }

    public interface IStartNewFinancialYearContainerResult : IContainerResult
    {
    }

    public interface IStartNewFinancialYearContainerService : IContainerService<IStartNewFinancialYearContainer, IStartNewFinancialYearContainerResult>
    {
    }

    public class FinancialYearInfo
    {
        public System.DateTime Start { get; set; }

        public System.DateTime End { get; set; }
    }

    public interface IRollbackFinancialYearContainerResult : IContainerResult
    {
        FinancialYearInfo CurrentYear { get; set; }

        FinancialYearInfo PreviousYear { get; set; }
    }

    public interface IRollbackFinancialYearContainerService : IContainerService<IRollbackFinancialYearContainer, IRollbackFinancialYearContainerResult>
    {
        IRollbackFinancialYearContainerResult LoadContainer(IExecutionContext executionContext);
    }

    public interface IProfitSplitContainerResult : IContainerResult
    {
    }

    public interface IProfitSplitContainerService : IContainerService<IProfitSplitContainer, IProfitSplitContainerResult>
    {
    }

    public interface IValidationContainerResult : IContainerResult
    {
    }
}

/*
 * Declares the IObjectContainer types that carry data between services: journal batches, money
 * received and spent, sales, purchase bills, accounts, categories, default forms, profit splits,
 * STP pay run declarations and payment identification. Each container holds only an entity or list
 * plus some flags and strings. The code that reads a flag decides what it does. For payment
 * identification, a container of resources goes in, and each reason links back to its resource
 * through the same ResourceId value.
 */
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

    /// <summary>Texts of invoices, e-mails and custom forms to be checked for payment details.</summary>
    public interface IPaymentIdentificationContainer : IObjectContainer
    {
        IEnumerable<IPaymentIdentificationResource> Resources { get; set; }

        string Operation { get; set; }

        string Source { get; set; }
    }

    public interface IPaymentIdentificationResource
    {
        Huxley.API.Enums.OnlinePayments.PaymentResourceType ResourceType { get; set; }

        string ResourceId { get; set; }

        /// <summary>The e-mail body, or the id of the custom form; unused for invoice comments.</summary>
        string Content { get; set; }

        /// <summary>The ids of the sales (invoices) the resource belongs to.</summary>
        IList<int> RelatedRecordIds { get; set; }
    }

    /// <summary>A payment detail that the payment-identification service found in a resource.</summary>
    public interface IPaymentIdentificationReason
    {
        /// <summary>
        /// Both properties are get-only, so a reason is read through this interface but never
        /// changed through it.
        /// </summary>
        string ResourceId { get; }

        string Reason { get; }
    }

    public interface IAccountContainer : IObjectContainer
    {
        /// <summary>
        /// A mutable List, unlike the journal container's IEnumerable, so accounts can be added to
        /// or removed from it in place.
        /// </summary>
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

    /// <summary>
    /// Has no members: the container holds nothing beyond IObjectContainer, so its type is all it
    /// carries.
    /// </summary>
    public interface IIdentifierSequenceContainer : IObjectContainer
    {
    }

    /// <summary>
    /// Likewise has no members of its own.
    /// </summary>
    public interface IRollbackFinancialYearContainer : IObjectContainer
    {
    }

    public interface IProfitSplitContainer : IObjectContainer
    {
        VALNEVIK.Huxley.API.Entities.ProfitSplit.IProfitSplit ProfitSplit { get; set; }
    }

    /// <summary>
    /// Carries the declarer's token, name and role together with the pay run being declared.
    /// </summary>
    public interface IDeclareStpPayRunContainer : IObjectContainer
    {
        string AuthToken { get; set; }

        /// <summary>
        /// Nullable, so the container can be built before a pay run is set.
        /// </summary>
        System.Guid? PayrunId { get; set; }

        string DeclarerName { get; set; }

        string UserRole { get; set; }
    }
}

/*
 * Interfaces over bank feed journal lines, inventory pools, accounts and categories. Of their own
 * members, only QuantityOnHand has a setter, and the account and category interfaces extend other
 * API interfaces.
 */
namespace VALNEVIK.Huxley.Services.API.Entities
{
    public interface ISAPIBankFeedJournalLine
    {
        int Id { get; }

        int BusinessEventId { get; }

        int AccountId { get; }

        decimal Amount { get; }
    }

    public interface ISAPIInventoryPool
    {
        int Id { get; }

        int ItemId { get; }

        decimal QuantityOnHand { get; set; }
    }

    public interface ISAPIAccount : VALNEVIK.Huxley.API.Entities.IAccount
    {
    }

    public interface ISAPICategory : VALNEVIK.Huxley.API.Projections.ICategoryProjection
    {
        bool IsNew { get; }
    }
}

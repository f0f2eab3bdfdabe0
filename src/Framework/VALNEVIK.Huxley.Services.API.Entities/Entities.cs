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
}

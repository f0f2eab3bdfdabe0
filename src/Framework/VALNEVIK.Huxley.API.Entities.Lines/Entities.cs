namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>A line that sells or buys a quantity of an item, moving its inventory.</summary>
    public interface IItemLine : IBusinessEventLine
    {
        int? ItemId { get; set; }

        decimal Quantity { get; set; }
    }

    public interface ISaleEventFinancialLine : IBusinessEventLine
    {
    }

    public interface ISaleEventItemLine : ISaleEventFinancialLine, IItemLine
    {
    }

    public interface IPurchaseEventFinancialLine : IBusinessEventLine
    {
    }

    public interface IPurchaseEventItemLine : IPurchaseEventFinancialLine, IItemLine
    {
    }
}

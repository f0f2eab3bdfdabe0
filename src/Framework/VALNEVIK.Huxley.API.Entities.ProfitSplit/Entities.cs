namespace VALNEVIK.Huxley.API.Entities.ProfitSplit
{
    public interface IProfitSplit
    {
        int Id { get; }

        string Name { get; }
    }
}

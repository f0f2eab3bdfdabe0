namespace VALNEVIK.Huxley.Services.API.PayrollAU.Entities
{
    /// <summary>A superannuation fund that employees' superannuation is paid into.</summary>
    public interface ISAPISuperannuationFund
    {
        int Id { get; }

        bool IsNew { get; }

        string Name { get; }

        string Abn { get; }

        /// <summary>The fund's unique superannuation identifier.</summary>
        string Usi { get; }
    }
}

namespace VALNEVIK.Huxley.API.Core
{
    /// <summary>The country whose tax and business-number rules a company file follows.</summary>
    public enum ComplianceRegion
    {
        Australia,
        NewZealand,
    }

    /// <summary>An entity that a validator may check.</summary>
    public interface IDomainObject
    {
    }
}

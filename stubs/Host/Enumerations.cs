// Stand-in for the host's licensing enumerations: the compliance region of the licence's product profile.
namespace VALNEVIK.Huxley.API.Offline.Enumerations
{
    public enum ComplianceRegion
    {
        AUSTRALIA,
        NEW_ZEALAND,
        UNITED_KINGDOM,
    }
}

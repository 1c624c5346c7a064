/*
 * Change status of a DNS record; NotChanged is the zero default.
 */
namespace TalleRex.Providers.Base.DomainLookup
{
    public enum DomainDnsRecordStatuses
    {
        NotChanged,
        Removed,
        Added,
        Updated
    }
}

/*
 * Lists DNS record change states; NotChanged is 0, so it is the default value.
 */
namespace TalleRex.Providers.DomainLookup
{
	public enum DomainDnsRecordStatuses {
		NotChanged = 0,
		Removed,
		Added,
		Updated
	}
}

/*
 * Declares storage for the current stored list, read whole and replaced whole.
 */
namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    public interface IPublicSuffixListStore
    {
        StoredPublicSuffixList GetCurrent();
        void Replace(StoredPublicSuffixList list);
    }
}

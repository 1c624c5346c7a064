/*
 * Returns a StorageSpace from a named group, given a quota size in bytes and a QuotaType.
 */
using TalleRex.Providers.OS;
using TalleRex.Providers.StorageSpaces;

namespace TalleRex.EnterpriseServer
{
    public interface IStorageSpaceSelector
    {
        StorageSpace FindBest(string groupName, long quotaSizeInBytes, QuotaType quotaType);
    }
}

/*
 * Declares one selection method that picks a StorageSpace from a group name, a quota size in bytes
 * and a QuotaType.
 */
using TalleRex.Core.Common.OS;
using TalleRex.Core.Common.Providers.Base.StorageSpaces;

namespace TalleRex.EnterpriseServer
{
    public interface IStorageSpaceSelector
    {
        StorageSpace FindBest(string groupName, long quotaSizeInBytes, QuotaType quotaType);
    }
}

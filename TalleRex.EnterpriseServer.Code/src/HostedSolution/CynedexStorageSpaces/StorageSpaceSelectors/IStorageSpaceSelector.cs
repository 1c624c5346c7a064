/*
 * Declares how a storage space is chosen for a package and resource group from a quota size in
 * bytes and a quota type. It also lists the spaces available for a group, with an optional
 * destination service id.
 */
using System.Collections.Generic;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.OS;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces.StorageSpaceSelectors
{
    public interface IStorageSpaceSelector
    {
        StorageSpace FindBest(int packageId, string groupName, long quotaSizeInBytes, QuotaType quotaType);

        IEnumerable<StorageSpace> GetAvailableStorageSpaces(string groupName, int? destinationServiceId);
    }
}

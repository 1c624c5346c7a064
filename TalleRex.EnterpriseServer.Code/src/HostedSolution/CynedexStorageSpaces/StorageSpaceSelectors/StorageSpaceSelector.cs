using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.OS;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces.StorageSpaceSelectors
{
    /// <summary>
    /// Picks storage spaces from those whose level serves the resource group
    /// (GetStorageSpacesByResourceGroupName: each space with the sum of its folders' quotas as
    /// UsedSizeBytes). Disabled spaces are never offered.
    /// </summary>
    public class StorageSpaceSelector : IStorageSpaceSelector
    {
        private readonly IDataProvider _dataProvider;

        public StorageSpaceSelector(IDataProvider dataProvider)
        {
            _dataProvider = dataProvider;
        }

        /// <summary>
        /// The enabled space of the group with the most room left (its FSRM quota less the quotas
        /// its folders hold) that can still take quotaSizeInBytes; null when none can.
        /// </summary>
        public StorageSpace FindBest(int packageId, string groupName, long quotaSizeInBytes, QuotaType quotaType)
        {
            return GetAvailableStorageSpaces(groupName, null)
                .Where(space => space.FsrmQuotaSizeBytes - space.UsedSizeBytes >= quotaSizeInBytes)
                .OrderByDescending(space => space.FsrmQuotaSizeBytes - space.UsedSizeBytes)
                .FirstOrDefault();
        }

        /// <summary>
        /// The group's enabled spaces; with a destination service, only the spaces of that service.
        /// </summary>
        public IEnumerable<StorageSpace> GetAvailableStorageSpaces(string groupName, int? destinationServiceId)
        {
            return _dataProvider.GetStorageSpacesByResourceGroupName(groupName)
                .CreateListFromDataReader<StorageSpace>()
                .Where(space => !space.IsDisabled
                                && (destinationServiceId == null || space.ServiceId == destinationServiceId.Value))
                .ToList();
        }
    }
}

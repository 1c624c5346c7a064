/*
 * Describes a storage tier by friendly name, size as a long and resiliency setting name, each
 * marked PsObjectProperty.
 */
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D
{
    public class StorageTier
    {
        [PsObjectProperty]
        public string FriendlyName { get; set; }

        [PsObjectProperty]
        public long Size { get; set; }

        [PsObjectProperty]
        public string ResiliencySettingName { get; set; }
    }
}

/*
 * Describes a virtual disk by size, unique id, pool footprint and resiliency setting, the four
 * marked PsObjectProperty.
 */
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D
{
    public class VirtualDisk
    {
        [PsObjectProperty]
        public long Size { get; set; }

        [PsObjectProperty]
        public string UniqueId { get; set; }

        [PsObjectProperty]
        public long FootprintOnPool { get; set; }

        [PsObjectProperty]
        public string ResiliencySettingName { get; set; }

        /// <summary>
        /// True when ResiliencySettingName is null or empty; this property is not marked
        /// PsObjectProperty.
        /// </summary>
        public bool IsMixedTiers
        {
            get
            {
                return string.IsNullOrEmpty(ResiliencySettingName);
            }
        }
    }
}

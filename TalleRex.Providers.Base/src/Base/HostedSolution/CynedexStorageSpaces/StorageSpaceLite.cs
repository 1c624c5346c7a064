/*
 * Holds a storage space's id, name, FSRM quota type and size in bytes, and a disabled flag,
 * linking it to a service, level and volume by id.
 */
using TalleRex.Providers.Base.OS;

namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces
{
    public class StorageSpaceLite
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int ServiceId { get; set; }
        public int LevelId { get; set; }
        public QuotaType FsrmQuotaType { get; set; }
        public long FsrmQuotaSizeBytes { get; set; }
        public bool IsDisabled { get; set; }
        public int VolumeId { get; set; }
    }
}

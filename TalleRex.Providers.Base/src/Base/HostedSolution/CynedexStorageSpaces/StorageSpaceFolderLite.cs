/*
 * Carries fewer folder fields than StorageSpaceFolder: ids, name, quota, domain, account, type,
 * administrator email and limit, but no path, share path or update time. It is a separate class,
 * not derived from StorageSpaceItem.
 */
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.StorageSpaces;

namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces
{
    public class StorageSpaceFolderLite
    {
        public int Id { get; set; }
        public int StorageSpaceId { get; set; }
        public int ItemID { get; set; }
        public string Name { get; set; }
        public QuotaType FsrmQuotaType { get; set; }
        public long FsrmQuotaSizeBytes { get; set; }
        public string Domain { get; set; }
        public int? AccountID { get; set; }
        public FolderType FolderType { get; set; }
        public string AdministratorEmail { get; set; }
        public int? LimitPercent { get; set; }
    }
}

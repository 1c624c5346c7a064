/*
 * Describes one folder inside a storage space, extending StorageSpaceItem with ids, path, owner
 * details, folder type, update time, share path and quota.
 */
using System;
using TalleRex.Providers.Base.StorageSpaces;

namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces
{
    public class StorageSpaceFolder : StorageSpaceItem
    {
        public int Id { get; set; }
        public int StorageSpaceId { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public string AdministratorEmail { get; set; }
        /// <summary>
        /// Nullable, so a folder can have no limit percent and no account id, unlike the plain int
        /// ids.
        /// </summary>
        public int? LimitPercent { get; set; }
        public string Domain { get; set; }
        public int ItemID { get; set; }
        public int? AccountID { get; set; }
        public FolderType FolderType { get; set; }
        public DateTime UpdatedAt { get; set; }

        // The share and the FSRM quota the storage-space folder procedures read and write with the folder.
        public string UncPath { get; set; }
        public TalleRex.Providers.Base.OS.QuotaType FsrmQuotaType { get; set; }
        public long FsrmQuotaSizeBytes { get; set; }
    }
}

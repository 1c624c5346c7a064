using System;

namespace TalleRex.Providers.Base.OS
{
    /// <summary>
    /// A file or folder on a managed server, with the quota and storage space that hold a hosted
    /// folder.
    /// </summary>
    [Serializable]
    public class SystemFile
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string FullName { get; set; }

        public string UncPath { get; set; }

        public string Url { get; set; }

        public string DriveLetter { get; set; }

        public bool IsDirectory { get; set; }

        public long Size { get; set; }

        public DateTime Changed { get; set; }

        public int StorageSpaceId { get; set; }

        /// <summary>The hosting space of a hosted folder (TalleRex.EnterpriseServer.Base's SpaceMigrationFolder copies it).</summary>
        public int PackageId { get; set; }

        /// <summary>The domain a hosted folder serves (TalleRex.EnterpriseServer.Base's SpaceMigrationFolder copies it).</summary>
        public string Domain { get; set; }

        public int FRSMQuotaMB { get; set; }

        public QuotaType FsrmQuotaType { get; set; }

        /// <summary>The account a personal folder belongs to (its folder row's AccountID; the portal's personal folder screens read it).</summary>
        public int AccountID { get; set; }
    }
}

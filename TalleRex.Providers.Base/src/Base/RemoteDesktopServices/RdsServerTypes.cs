using System;

// An RDS server, its collection settings and profile disks, as the database rows hold them.
namespace TalleRex.Providers.Base.RemoteDesktopServices
{
    /// <summary>
    /// A Remote Desktop session host server, possibly in a collection (RdsCollectionId) of an organization (ItemId).
    /// </summary>
    [Serializable]
    public class RdsServer
    {
        public int Id { get; set; }
        public int? ItemId { get; set; }
        public string Name { get; set; }
        public string FqdName { get; set; }
        public string Description { get; set; }
        public int? RdsCollectionId { get; set; }
        public string NetBiosName { get; set; }
        public int? ServerId { get; set; }
        public string ItemName { get; set; }
        public string Address { get; set; }
        public string Status { get; set; }
        public bool ConnectionEnabled { get; set; }
        public int? AzureServiceId { get; set; }
    }

    [Serializable]
    public class RdsCollectionSettings
    {
        public int Id { get; set; }
        public int RdsCollectionId { get; set; }
        public int DisconnectedSessionLimitMin { get; set; }
        public int ActiveSessionLimitMin { get; set; }
        public int IdleSessionLimitMin { get; set; }
        public string BrokenConnectionAction { get; set; }
        public bool AutomaticReconnectionEnabled { get; set; }
        public bool TemporaryFoldersDeletedOnExit { get; set; }
        public bool TemporaryFoldersPerSession { get; set; }
        public string ClientDeviceRedirectionOptions { get; set; }
        public bool ClientPrinterRedirected { get; set; }
        public bool ClientPrinterAsDefault { get; set; }
        public bool RDEasyPrintDriverEnabled { get; set; }
        public int MaxRedirectedMonitors { get; set; }
        public string SecurityLayer { get; set; }
        public string EncryptionLevel { get; set; }
        public bool AuthenticateUsingNLA { get; set; }
        public bool DuoSecurity { get; set; }
    }

    [Serializable]
    public class RdsCollectionProfileDisk
    {
        public int Id { get; set; }
        public int RdsCollectionId { get; set; }
        public int StorageFolderId { get; set; }
        public int StorageSpaceId { get; set; }
        public string DiskPath { get; set; }
        public int? MaxUserProfileDiskSizeGB { get; set; }
        public string IncludeFilePath { get; set; }
        public string IncludeFolderPath { get; set; }
        public string ExcludeFilePath { get; set; }
        public string ExcludeFolderPath { get; set; }
    }
}

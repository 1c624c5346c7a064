// The SharePoint contracts that the server agent's "SharePointServer", "HostedSharePointServer" and
// "HostedSharePointServerEnt" services (TalleRex.Providers.WebServices) cast their providers to; their members are the calls of TalleRex.Server's
// controllers. The data classes are service items; SiteCollectionSize is read by TalleRex.EnterpriseServer.Code's ReportController.
using System;
using TalleRex.Providers.OS;

namespace TalleRex.Providers.SharePoint
{
    public interface ISharePointServer
    {
        void ExtendVirtualServer(SharePointSite site);
        void UnextendVirtualServer(string url, bool deleteContent);
        string BackupVirtualServer(string url, string fileName, bool zipBackup);
        void RestoreVirtualServer(string url, string fileName);
        byte[] GetTempFileBinaryChunk(string path, long offset, int length);
        string AppendTempFileBinaryChunk(string fileName, string path, byte[] chunk);
        string[] GetInstalledWebParts(string url);
        void InstallWebPartsPackage(string url, string packageName);
        void DeleteWebPartsPackage(string url, string packageName);
        bool UserExists(string username);
        string[] GetUsers();
        SystemUser GetUser(string username);
        void CreateUser(SystemUser user);
        void UpdateUser(SystemUser user);
        void ChangeUserPassword(string username, string password);
        void DeleteUser(string username);
        bool GroupExists(string groupName);
        string[] GetGroups();
        SystemGroup GetGroup(string groupName);
        void CreateGroup(SystemGroup group);
        void UpdateGroup(SystemGroup group);
        void DeleteGroup(string groupName);
    }

    public interface IHostedSharePointServer
    {
        int[] GetSupportedLanguages();
        SharePointSiteCollection[] GetSiteCollections();
        SharePointSiteCollection GetSiteCollection(string url);
        void CreateSiteCollection(SharePointSiteCollection siteCollection);
        void UpdateQuotas(string url, long maxSize, long warningSize);
        SharePointSiteDiskSpace[] CalculateSiteCollectionsDiskSpace(string[] urls);
        void DeleteSiteCollection(SharePointSiteCollection siteCollection);
        string BackupSiteCollection(string url, string filename, bool zip);
        void RestoreSiteCollection(SharePointSiteCollection siteCollection, string filename);
        byte[] GetTempFileBinaryChunk(string path, long offset, int length);
        string AppendTempFileBinaryChunk(string fileName, string path, byte[] chunk);
        long GetSiteCollectionSize(string url);
        void SetPeoplePickerOu(string site, string ou);
    }

    public interface IHostedSharePointServerEnt
    {
        Int32[] Enterprise_GetSupportedLanguages();
        SharePointEnterpriseSiteCollection[] Enterprise_GetSiteCollections();
        SharePointEnterpriseSiteCollection Enterprise_GetSiteCollection(String url);
        void Enterprise_CreateSiteCollection(SharePointEnterpriseSiteCollection siteCollection);
        void Enterprise_UpdateQuotas(String url, Int64 maxSize, Int64 warningSize);
        SharePointSiteDiskSpace[] Enterprise_CalculateSiteCollectionsDiskSpace(String[] urls);
        void Enterprise_DeleteSiteCollection(SharePointEnterpriseSiteCollection siteCollection);
        String Enterprise_BackupSiteCollection(String url, String filename, Boolean zip);
        void Enterprise_RestoreSiteCollection(SharePointEnterpriseSiteCollection siteCollection, String filename);
        byte[] Enterprise_GetTempFileBinaryChunk(String path, Int64 offset, Int32 length);
        String Enterprise_AppendTempFileBinaryChunk(String fileName, String path, byte[] chunk);
        Int64 Enterprise_GetSiteCollectionSize(String url);
        void Enterprise_SetPeoplePickerOu(String site, String ou);
    }

    [Serializable]
    public class SharePointSite : TalleRex.Providers.Base.Common.ServiceProviderItem
    {
    }

    [Serializable]
    public class SharePointSiteCollection : TalleRex.Providers.Base.Common.ServiceProviderItem
    {
        public long SiteCollectionSize { get; set; }

        /// <summary>The organization item the site collection belongs to (the item's persisted OrganizationId, which TalleRex.EnterpriseServer.DataBase's search reads).</summary>
        public int OrganizationId { get; set; }

        /// <summary>The site collection's URL on the SharePoint server (TalleRex.EnterpriseServer.DataBase's search and TalleRex.EnterpriseServer.Code's ReportController read it).</summary>
        public string PhysicalAddress { get; set; }

        public string OwnerName { get; set; }

        /// <summary>Storage quota and warning level (MB) the server applies to the site collection.</summary>
        public long MaxSiteStorage { get; set; }

        public long WarningStorage { get; set; }
    }

    [Serializable]
    public class SharePointEnterpriseSiteCollection : TalleRex.Providers.Base.Common.ServiceProviderItem
    {
        /// <summary>The organization item the site collection belongs to (the item's persisted OrganizationId, which TalleRex.EnterpriseServer.DataBase's search reads).</summary>
        public int OrganizationId { get; set; }

        /// <summary>The site collection's URL on the SharePoint server (TalleRex.EnterpriseServer.DataBase's search and TalleRex.EnterpriseServer.Code's ReportController read it).</summary>
        public string PhysicalAddress { get; set; }

        public string OwnerName { get; set; }

        /// <summary>Storage quota and warning level (MB) the server applies to the site collection.</summary>
        public long MaxSiteStorage { get; set; }

        public long WarningStorage { get; set; }
    }

    [Serializable]
    public class SharePointSiteDiskSpace
    {
        /// <summary>The site collection's URL and its used disk space, as the portal's storage usage grid shows them.</summary>
        public string Url { get; set; }

        public long DiskSpace { get; set; }
    }
}

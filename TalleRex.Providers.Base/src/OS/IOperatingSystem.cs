// The operating-system contract that the server agent's "OperatingSystem" service (TalleRex.Providers.WebServices) casts its provider to; its
// members are the calls of TalleRex.Server's OperatingSystemController. Files and the enums are TalleRex.Providers.Base's Base classes; the other
// values carry no members here, except TraceRouteResult.Text, which TalleRex.Core.Web's
// RemoteServer reads.
using System;
using System.Collections.Generic;
using SystemFile = TalleRex.Providers.Base.OS.SystemFile;
using QuotaType = TalleRex.Providers.Base.OS.QuotaType;
using FileLinkType = TalleRex.Providers.Base.Core.FileLinkType;
using SystemServiceStatus = TalleRex.Providers.Base.Common.SystemServiceStatus;

namespace TalleRex.Providers.OS
{
    public interface IOperatingSystem
    {
        string CreatePackageFolder(string initialPath);
        bool FileExists(string path);
        bool DirectoryExists(string path);
        SystemFile GetFile(string path);
        SystemFile[] GetFiles(string path);
        SystemFile[] GetDirectoriesRecursive(string rootFolder, string path);
        SystemFile[] GetFilesRecursive(string rootFolder, string path);
        SystemFile[] GetFilesRecursiveByPattern(string rootFolder, string path, string pattern);
        FileCheckResult[] GetFilesAndDirectoriesRecursive(string path);
        byte[] GetFileBinaryContent(string path);
        byte[] GetFileBinaryContentUsingEncoding(string path, string encoding);
        byte[] GetFileBinaryChunk(string path, long offset, int length);
        string GetFileTextContent(string path);
        void CreateFile(string path);
        void CreateDirectory(string path);
        void ChangeFileAttributes(string path, DateTime createdTime, DateTime changedTime);
        void DeleteFile(string path);
        void DeleteFiles(string[] files);
        void DeleteEmptyDirectories(string[] directories);
        void UpdateFileBinaryContent(string path, byte[] content);
        void UpdateFileBinaryContentUsingEncoding(string path, byte[] content, string encoding);
        void AppendFileBinaryContent(string path, byte[] chunk);
        void UpdateFileTextContent(string path, string content);
        void MoveFile(string sourcePath, string destinationPath);
        void CopyFile(string sourcePath, string destinationPath);
        void ZipFiles(string zipFile, string rootPath, string[] files);
        string[] UnzipFiles(string zipFile, string destFolder);
        void CreateAccessDatabase(string databasePath);
        UserPermission[] GetGroupPermissions(string path, UserPermission[] users, string usersOU);
        void GrantGroupPermissions(string path, UserPermission[] users, string usersOU, bool resetChildPermissions);
        void SetQuotaLimitOnFolder(string path, QuotaType quotaType, string quotaLimit, int mode, string wmiUserName, string wmiPassword);
        Quota GetQuotaOnFolder(string folderPath, string wmiUserName, string wmiPassword);
        void DeleteDirectoryRecursive(string rootPath);
        bool CheckFileServicesInstallation();
        bool InstallFsrmService();
        void Link(string link, string target, FileLinkType mode);
        void Unlink(string link);
        FolderGraph GetFolderGraph(string path);
        void ExecuteSyncActions(FileSyncAction[] actions);
        string[] GetInstalledOdbcDrivers();
        string[] GetDSNNames();
        SystemDSN GetDSN(string dsnName);
        void CreateDSN(SystemDSN dsn);
        void UpdateDSN(SystemDSN dsn);
        void DeleteDSN(string dsnName);
        TerminalSession[] GetTerminalServicesSessions();
        void CloseTerminalServicesSession(int sessionId);
        SystemProcess[] GetSystemProcesses();
        void TerminateSystemProcess(int pid);
        SystemService[] GetSystemServices();
        void ChangeSystemServiceStatus(string id, SystemServiceStatus status);
        WPIProduct[] GetWPIProducts(string tabId, string keywordId);
        WPIProduct[] GetWPIProductsFiltered(string filter);
        WPIProduct GetWPIProductById(string productdId);
        WPITab[] GetWPITabs();
        void InitWPIFeeds(string feedUrls);
        WPIKeyword[] GetWPIKeywords();
        WPIProduct[] GetWPIProductsWithDependencies(string[] products);
        void InstallWPIProducts(string[] products);
        void CancelInstallWPIProducts();
        string GetWPIStatus();
        string WpiGetLogFileDirectory();
        SettingPair[] WpiGetLogsInDirectory(string Path);
        List<string> GetLogNames();
        List<SystemLogEntry> GetLogEntries(string logName);
        SystemLogEntriesPaged GetLogEntriesPaged(string logName, int startRow, int maximumRows);
        void ClearLog(string logName);
        void RebootSystem();
        string Execute(string path, string args, string outputFile, bool append);
        TraceRouteResult TraceRoute(string host);
        void SetProxy(TalleRex.Providers.Common.ProxySettings httpProxy, TalleRex.Providers.Common.ProxySettings httpsProxy, TalleRex.Providers.Common.ProxySettings ftpProxy, TalleRex.Providers.Common.ProxySettings socksProxy, string bypassList);
        void GetProxy(out TalleRex.Providers.Common.ProxySettings httpProxy, out TalleRex.Providers.Common.ProxySettings httpsProxy, out TalleRex.Providers.Common.ProxySettings ftpProxy, out TalleRex.Providers.Common.ProxySettings socksProxy, out string bypassList);
        void AuthenticationCheck();
    }

    [Serializable]
    public class FolderGraph
    {
    }

    [Serializable]
    public class FileSyncAction
    {
    }

    [Serializable]
    public class SystemDSN : TalleRex.Providers.Base.Common.ServiceProviderItem
    {
    }

    [Serializable]
    public class TerminalSession
    {
    }

    [Serializable]
    public class SystemProcess
    {
    }

    [Serializable]
    public class SystemService
    {
    }

    [Serializable]
    public class WPIProduct
    {
    }

    [Serializable]
    public class WPITab
    {
    }

    [Serializable]
    public class WPIKeyword
    {
    }

    [Serializable]
    public class SystemLogEntry
    {
        /// <summary>The kind of the entry, by which the enterprise server filters a log's page.</summary>
        public TalleRex.Providers.Base.Common.SystemLogEntryType EntryType { get; set; }
    }

    [Serializable]
    public class SystemLogEntriesPaged
    {
        /// <summary>The number of entries the whole (filtered) log holds.</summary>
        public int Count { get; set; }

        /// <summary>The entries of the page.</summary>
        public SystemLogEntry[] Entries { get; set; }
    }
}

namespace TalleRex.Providers
{
    /// <summary>The route to a host as the OS provider traces it; Text is the printable trace.</summary>
    [Serializable]
    public class TraceRouteResult
    {
        public string Text { get; set; }
    }
}

namespace TalleRex.Providers.Common
{
    /// <summary>A proxy server setting handed to the OS provider.</summary>
    [Serializable]
    public class ProxySettings
    {
    }
}

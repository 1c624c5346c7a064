// The Unix operating-system provider that UnixWsl and UnixCygwin derive
// from, reached by the server agent's "OperatingSystem" service (TalleRex.Providers.WebServices) through IOperatingSystem and, on a Unix server,
// by TalleRex.Core.Runtime.OS (TalleRex.Core.Web's RemoteServer.TraceRoute). It works on this machine's file system with System.IO,
// runs programs through bash, and refuses what only Windows has (ODBC data sources, Web Platform Installer, terminal
// services, NTFS permissions, file server quotas, Access databases, WinINet proxies).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using TalleRex.Core;
using TalleRex.Providers.Common;
using SystemFile = TalleRex.Providers.Base.OS.SystemFile;
using QuotaType = TalleRex.Providers.Base.OS.QuotaType;
using SystemServiceStatus = TalleRex.Providers.Base.Common.SystemServiceStatus;

namespace TalleRex.Providers.OS
{
    public class Unix : HostingServiceProviderBase, IOperatingSystem, TalleRex.Base.OS.Contracts.IOperatingSystem
    {
        public override bool IsInstalled()
        {
            return !TalleRex.Core.Runtime.IsWindows;
        }

        private static NotSupportedException WindowsOnly(string what)
        {
            return new NotSupportedException(what + " exists only on Windows servers.");
        }

        private static string Quote(string value)
        {
            return "'" + (value ?? "").Replace("'", "'\\''") + "'";
        }

        #region Files and folders

        /// <summary>Creates the folder; when the path is taken, the first free one of path2, path3, ...</summary>
        public virtual string CreatePackageFolder(string initialPath)
        {
            var path = initialPath;
            for (var i = 2; Directory.Exists(path) || File.Exists(path); i++)
                path = initialPath + i;
            Directory.CreateDirectory(path);
            return path;
        }

        public virtual bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public virtual bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        private static SystemFile ToSystemFile(FileSystemInfo info, string rootFolder = null)
        {
            var file = info as FileInfo;
            return new SystemFile
            {
                Name = rootFolder == null ? info.Name : GetRelativePath(rootFolder, info.FullName),
                FullName = info.FullName,
                IsDirectory = file == null,
                Size = file?.Length ?? 0,
                Changed = info.LastWriteTime
            };
        }

        private static string GetRelativePath(string rootFolder, string path)
        {
            var root = Path.GetFullPath(rootFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return path.StartsWith(root, StringComparison.Ordinal) ? path.Substring(root.Length) : path;
        }

        /// <summary>The file or folder; null when there is none.</summary>
        public virtual SystemFile GetFile(string path)
        {
            if (File.Exists(path))
                return ToSystemFile(new FileInfo(path));
            if (Directory.Exists(path))
                return ToSystemFile(new DirectoryInfo(path));
            return null;
        }

        /// <summary>The folder's entries: its folders, then its files, each by name.</summary>
        public virtual SystemFile[] GetFiles(string path)
        {
            var dir = new DirectoryInfo(path);
            return dir.GetDirectories().OrderBy(d => d.Name, StringComparer.Ordinal).Cast<FileSystemInfo>()
                .Concat(dir.GetFiles().OrderBy(f => f.Name, StringComparer.Ordinal))
                .Select(i => ToSystemFile(i)).ToArray();
        }

        /// <summary>The folders under rootFolder/path at any depth, named by their path under rootFolder.</summary>
        public virtual SystemFile[] GetDirectoriesRecursive(string rootFolder, string path)
        {
            return new DirectoryInfo(Path.Combine(rootFolder, path)).GetDirectories("*", SearchOption.AllDirectories)
                .Select(d => ToSystemFile(d, rootFolder)).ToArray();
        }

        public virtual SystemFile[] GetFilesRecursive(string rootFolder, string path)
        {
            return GetFilesRecursiveByPattern(rootFolder, path, "*");
        }

        /// <summary>The files matching the pattern under rootFolder/path at any depth, named by their path under rootFolder.</summary>
        public virtual SystemFile[] GetFilesRecursiveByPattern(string rootFolder, string path, string pattern)
        {
            return new DirectoryInfo(Path.Combine(rootFolder, path)).GetFiles(pattern, SearchOption.AllDirectories)
                .Select(f => ToSystemFile(f, rootFolder)).ToArray();
        }

        public virtual FileCheckResult[] GetFilesAndDirectoriesRecursive(string path)
        {
            return new DirectoryInfo(path).GetFileSystemInfos("*", SearchOption.AllDirectories)
                .Select(i => new FileCheckResult { FullName = i.FullName, IsDirectory = i is DirectoryInfo }).ToArray();
        }

        public virtual byte[] GetFileBinaryContent(string path)
        {
            return File.ReadAllBytes(path);
        }

        /// <summary>The file's text, read in the given encoding, as UTF-8 bytes.</summary>
        public virtual byte[] GetFileBinaryContentUsingEncoding(string path, string encoding)
        {
            return Encoding.UTF8.GetBytes(File.ReadAllText(path, Encoding.GetEncoding(encoding)));
        }

        /// <summary>Up to length bytes from offset; fewer at the end of the file.</summary>
        public virtual byte[] GetFileBinaryChunk(string path, long offset, int length)
        {
            using (var stream = File.OpenRead(path))
            {
                stream.Seek(offset, SeekOrigin.Begin);
                var buffer = new byte[Math.Max(0, Math.Min(length, stream.Length - offset))];
                var read = 0;
                while (read < buffer.Length)
                {
                    var n = stream.Read(buffer, read, buffer.Length - read);
                    if (n == 0) break;
                    read += n;
                }
                return buffer;
            }
        }

        public virtual string GetFileTextContent(string path)
        {
            return File.ReadAllText(path);
        }

        public virtual void CreateFile(string path)
        {
            File.Create(path).Dispose();
        }

        public virtual void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public virtual void ChangeFileAttributes(string path, DateTime createdTime, DateTime changedTime)
        {
            if (Directory.Exists(path))
            {
                Directory.SetCreationTime(path, createdTime);
                Directory.SetLastWriteTime(path, changedTime);
            }
            else
            {
                File.SetCreationTime(path, createdTime);
                File.SetLastWriteTime(path, changedTime);
            }
        }

        /// <summary>Deletes the file, or the folder with all it holds; of a link, only the link.</summary>
        public virtual void DeleteFile(string path)
        {
            var attributes = new FileInfo(path).Attributes;
            if ((int)attributes != -1 && attributes.HasFlag(FileAttributes.ReparsePoint))
                File.Delete(path);
            else if (Directory.Exists(path))
                Directory.Delete(path, true);
            else
                File.Delete(path);
        }

        public virtual void DeleteFiles(string[] files)
        {
            foreach (var file in files)
                DeleteFile(file);
        }

        /// <summary>Removes each folder, and the folders under it, that holds no file.</summary>
        public virtual void DeleteEmptyDirectories(string[] directories)
        {
            foreach (var dir in directories.Where(Directory.Exists))
                DeleteEmptyDirectory(dir);
        }

        private static void DeleteEmptyDirectory(string dir)
        {
            foreach (var sub in Directory.GetDirectories(dir))
                DeleteEmptyDirectory(sub);
            if (!Directory.EnumerateFileSystemEntries(dir).Any())
                Directory.Delete(dir);
        }

        public virtual void UpdateFileBinaryContent(string path, byte[] content)
        {
            File.WriteAllBytes(path, content);
        }

        /// <summary>Writes UTF-8 content as text in the given encoding.</summary>
        public virtual void UpdateFileBinaryContentUsingEncoding(string path, byte[] content, string encoding)
        {
            File.WriteAllText(path, Encoding.UTF8.GetString(content), Encoding.GetEncoding(encoding));
        }

        public virtual void AppendFileBinaryContent(string path, byte[] chunk)
        {
            using (var stream = new FileStream(path, FileMode.Append, FileAccess.Write))
                stream.Write(chunk, 0, chunk.Length);
        }

        public virtual void UpdateFileTextContent(string path, string content)
        {
            File.WriteAllText(path, content);
        }

        public virtual void MoveFile(string sourcePath, string destinationPath)
        {
            if (Directory.Exists(sourcePath))
                Directory.Move(sourcePath, destinationPath);
            else
                File.Move(sourcePath, destinationPath);
        }

        /// <summary>Copies the file (replacing the destination) or the folder with all it holds.</summary>
        public virtual void CopyFile(string sourcePath, string destinationPath)
        {
            if (!Directory.Exists(sourcePath))
            {
                File.Copy(sourcePath, destinationPath, true);
                return;
            }
            Directory.CreateDirectory(destinationPath);
            foreach (var entry in Directory.GetFileSystemEntries(sourcePath))
                CopyFile(entry, Path.Combine(destinationPath, Path.GetFileName(entry)));
        }

        /// <summary>Zips the files and folders (with all they hold), each under its path below rootPath.</summary>
        public virtual void ZipFiles(string zipFile, string rootPath, string[] files)
        {
            using (var zip = ZipFile.Open(zipFile, ZipArchiveMode.Create))
            {
                foreach (var name in files)
                {
                    var path = Path.Combine(rootPath, name);
                    var entries = Directory.Exists(path)
                        ? Directory.GetFiles(path, "*", SearchOption.AllDirectories)
                        : new[] { path };
                    foreach (var file in entries)
                        zip.CreateEntryFromFile(file, GetRelativePath(rootPath, Path.GetFullPath(file)).Replace(Path.DirectorySeparatorChar, '/'));
                }
            }
        }

        /// <summary>Extracts the archive into the folder, replacing files, and returns the paths written.</summary>
        public virtual string[] UnzipFiles(string zipFile, string destFolder)
        {
            var written = new List<string>();
            var root = Path.GetFullPath(destFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            using (var zip = ZipFile.OpenRead(zipFile))
            {
                foreach (var entry in zip.Entries)
                {
                    var path = Path.GetFullPath(Path.Combine(root, entry.FullName));
                    if (entry.FullName.EndsWith("/"))
                    {
                        Directory.CreateDirectory(path);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    entry.ExtractToFile(path, true);
                    written.Add(path);
                }
            }
            return written.ToArray();
        }

        public virtual void DeleteDirectoryRecursive(string rootPath)
        {
            Directory.Delete(rootPath, true);
        }

        public virtual void Link(string link, string target, FileLinkType mode)
        {
            new UnixFileSystemAccess().Link(link, target, mode);
        }

        public virtual void Unlink(string link)
        {
            File.Delete(link);
        }

        #endregion

        #region Programs and network

        /// <summary>Runs the program through bash and returns its output (also written to outputFile when named).</summary>
        public virtual string Execute(string path, string args, string outputFile, bool append)
        {
            return Shell.Bash.Execute(Quote(path), args, outputFile, append);
        }

        public virtual TraceRouteResult TraceRoute(string host)
        {
            var shell = Shell.Bash;
            shell.Execute("traceroute", Quote(host));
            return new TraceRouteResult { Text = shell.OutputsAndErrors };
        }

        public virtual void RebootSystem()
        {
            Shell.Bash.Execute("shutdown", "-r now");
        }

        /// <summary>Nothing to check here: the call reached the provider through the agent's own authentication.</summary>
        public virtual void AuthenticationCheck()
        {
        }

        public virtual void TerminateSystemProcess(int pid)
        {
            System.Diagnostics.Process.GetProcessById(pid).Kill();
        }

        /// <summary>Starts, stops or restarts the systemd unit (systemctl); a unit cannot be paused.</summary>
        public virtual void ChangeSystemServiceStatus(string id, SystemServiceStatus status)
        {
            var verb = status == SystemServiceStatus.Running ? "start"
                : status == SystemServiceStatus.Stopped ? "stop"
                : status == SystemServiceStatus.Restart ? "restart"
                : throw new NotSupportedException("A systemd service can be started, stopped or restarted, not set " + status + ".");
            var shell = Shell.Bash;
            shell.Execute("systemctl", verb + " " + Quote(id));
            if (!shell.Success)
                throw new Exception(shell.OutputsAndErrors);
        }

        #endregion

        #region What only Windows has

        public virtual bool CheckFileServicesInstallation()
        {
            return false;
        }

        public virtual bool InstallFsrmService()
        {
            return false;
        }

        public virtual void CreateAccessDatabase(string databasePath) { throw WindowsOnly("An Access database"); }
        public virtual UserPermission[] GetGroupPermissions(string path, UserPermission[] users, string usersOU) { throw WindowsOnly("An NTFS permission"); }
        public virtual void GrantGroupPermissions(string path, UserPermission[] users, string usersOU, bool resetChildPermissions) { throw WindowsOnly("An NTFS permission"); }
        public virtual void SetQuotaLimitOnFolder(string path, QuotaType quotaType, string quotaLimit, int mode, string wmiUserName, string wmiPassword) { throw WindowsOnly("A file server quota"); }
        public virtual Quota GetQuotaOnFolder(string folderPath, string wmiUserName, string wmiPassword) { throw WindowsOnly("A file server quota"); }
        public virtual FolderGraph GetFolderGraph(string path) { throw WindowsOnly("A folder graph"); }
        public virtual void ExecuteSyncActions(FileSyncAction[] actions) { throw WindowsOnly("A file sync action"); }
        public virtual string[] GetInstalledOdbcDrivers() { throw WindowsOnly("An ODBC driver"); }
        public virtual string[] GetDSNNames() { throw WindowsOnly("An ODBC data source"); }
        public virtual SystemDSN GetDSN(string dsnName) { throw WindowsOnly("An ODBC data source"); }
        public virtual void CreateDSN(SystemDSN dsn) { throw WindowsOnly("An ODBC data source"); }
        public virtual void UpdateDSN(SystemDSN dsn) { throw WindowsOnly("An ODBC data source"); }
        public virtual void DeleteDSN(string dsnName) { throw WindowsOnly("An ODBC data source"); }
        public virtual TerminalSession[] GetTerminalServicesSessions() { throw WindowsOnly("A terminal services session"); }
        public virtual void CloseTerminalServicesSession(int sessionId) { throw WindowsOnly("A terminal services session"); }
        public virtual SystemProcess[] GetSystemProcesses() { throw WindowsOnly("The process list"); }
        public virtual SystemService[] GetSystemServices() { throw WindowsOnly("The service list"); }
        public virtual WPIProduct[] GetWPIProducts(string tabId, string keywordId) { throw WindowsOnly("The Web Platform Installer"); }
        public virtual WPIProduct[] GetWPIProductsFiltered(string filter) { throw WindowsOnly("The Web Platform Installer"); }
        public virtual WPIProduct GetWPIProductById(string productdId) { throw WindowsOnly("The Web Platform Installer"); }
        public virtual WPITab[] GetWPITabs() { throw WindowsOnly("The Web Platform Installer"); }
        public virtual void InitWPIFeeds(string feedUrls) { throw WindowsOnly("The Web Platform Installer"); }
        public virtual WPIKeyword[] GetWPIKeywords() { throw WindowsOnly("The Web Platform Installer"); }
        public virtual WPIProduct[] GetWPIProductsWithDependencies(string[] products) { throw WindowsOnly("The Web Platform Installer"); }
        public virtual void InstallWPIProducts(string[] products) { throw WindowsOnly("The Web Platform Installer"); }
        public virtual void CancelInstallWPIProducts() { throw WindowsOnly("The Web Platform Installer"); }
        public virtual string GetWPIStatus() { throw WindowsOnly("The Web Platform Installer"); }
        public virtual string WpiGetLogFileDirectory() { throw WindowsOnly("The Web Platform Installer"); }
        public virtual SettingPair[] WpiGetLogsInDirectory(string Path) { throw WindowsOnly("The Web Platform Installer"); }
        public virtual List<string> GetLogNames() { throw WindowsOnly("The event log"); }
        public virtual List<SystemLogEntry> GetLogEntries(string logName) { throw WindowsOnly("The event log"); }
        public virtual SystemLogEntriesPaged GetLogEntriesPaged(string logName, int startRow, int maximumRows) { throw WindowsOnly("The event log"); }
        public virtual void ClearLog(string logName) { throw WindowsOnly("The event log"); }
        public virtual void SetProxy(ProxySettings httpProxy, ProxySettings httpsProxy, ProxySettings ftpProxy, ProxySettings socksProxy, string bypassList) { throw WindowsOnly("The system proxy setting"); }
        public virtual void GetProxy(out ProxySettings httpProxy, out ProxySettings httpsProxy, out ProxySettings ftpProxy, out ProxySettings socksProxy, out string bypassList) { throw WindowsOnly("The system proxy setting"); }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using TalleRex.Providers.OS;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using SystemFile = TalleRex.Providers.Base.OS.SystemFile;
using QuotaType = TalleRex.Providers.Base.OS.QuotaType;

namespace TalleRex.Providers.StorageSpaces
{
    /// <summary>
    /// The folders, files, quotas (File Server Resource Manager), NTFS permissions and SMB shares of a storage
    /// space, through the same PowerShell runspace as the volume commands: on the file server named by the call,
    /// or on this machine when none is named.
    /// </summary>
    public abstract partial class Windows2012 : IStorageSpace
    {
        List<ClusterResource> IStorageSpace.GetClusterResources() => GetClusterResources();

        #region Folders and files

        public virtual List<SystemFile> GetAllDriveLetters()
        {
            return ExecuteCommand(new Command("Get-Volume"), null, true)
                .Select(v => GetPSObjectProperty(v, "DriveLetter")?.ToString())
                .Where(l => !string.IsNullOrEmpty(l) && l != "\0")
                .OrderBy(l => l)
                .Select(l => new SystemFile { Name = l + ":", FullName = l + ":\\", DriveLetter = l, IsDirectory = true })
                .ToList();
        }

        public virtual List<SystemFile> GetSystemSubFolders(string path)
        {
            var command = new Command("Get-ChildItem");
            command.Parameters.Add("Path", path);
            command.Parameters.Add("Directory");
            return ExecuteCommand(command, null, true).Select(ToSystemFile).ToList();
        }

        public virtual void CreateFolder(string fileServer, string fullPath)
        {
            SetRemoteServer(fileServer);
            var command = new Command("New-Item");
            command.Parameters.Add("ItemType", "Directory");
            command.Parameters.Add("Path", fullPath);
            command.Parameters.Add("Force");
            ExecuteCommand(command);
        }

        public virtual void DeleteFolder(string fileServer, string fullPath)
        {
            SetRemoteServer(fileServer);
            var command = new Command("Remove-Item");
            command.Parameters.Add("Path", fullPath);
            command.Parameters.Add("Recurse");
            command.Parameters.Add("Force");
            ExecuteCommand(command);
        }

        /// <summary>False when the folder could not be renamed (missing, or the new name taken).</summary>
        public virtual bool RenameFolder(string fileServer, string originalPath, string newName)
        {
            SetRemoteServer(fileServer);
            var command = new Command("Rename-Item");
            command.Parameters.Add("Path", originalPath);
            command.Parameters.Add("NewName", newName);
            command.Parameters.Add("PassThru");
            return ExecuteCommand(command, null, true).Any();
        }

        public virtual bool FolderIsEmpty(string fileServer, string path)
        {
            SetRemoteServer(fileServer);
            var command = new Command("Get-ChildItem");
            command.Parameters.Add("Path", path);
            command.Parameters.Add("Force");
            return !ExecuteCommand(command, null, true).Any();
        }

        public virtual bool FileExists(string fileServer, string fullPath)
        {
            SetRemoteServer(fileServer);
            return PathExists(fullPath, "Leaf");
        }

        public virtual bool FileOrDirectoryExists(string fileServer, string fullPath)
        {
            SetRemoteServer(fileServer);
            return PathExists(fullPath, "Any");
        }

        /// <summary>
        /// The files and folders under the paths whose names match the text: a pattern with * or ? as it is, other
        /// text anywhere in the name.
        /// </summary>
        public virtual SystemFile[] Search(string fileServer, string searchText, string[] searchPaths, bool recursive)
        {
            SetRemoteServer(fileServer);
            var command = new Command("Get-ChildItem");
            command.Parameters.Add("Path", searchPaths);
            command.Parameters.Add("Filter", searchText.IndexOfAny(new[] { '*', '?' }) >= 0 ? searchText : "*" + searchText + "*");
            command.Parameters.Add("Recurse", recursive);
            return ExecuteCommand(command, null, true).Select(ToSystemFile).ToArray();
        }

        /// <summary>Up to length bytes of the file from offset on; fewer at its end.</summary>
        public virtual byte[] GetFileBinaryChunk(string fileServer, string path, long offset, int length)
        {
            SetRemoteServer(fileServer);
            var chunk = ExecuteScript(@"param($Path, $Offset, $Length)
$stream = [System.IO.File]::OpenRead($Path)
try {
    $stream.Position = $Offset
    $buffer = New-Object byte[] $Length
    $read = $stream.Read($buffer, 0, $Length)
    [Array]::Resize([ref]$buffer, $read)
    ,$buffer
} finally { $stream.Dispose() }", path, offset, length).FirstOrDefault();
            return chunk?.BaseObject as byte[] ?? new byte[0];
        }

        /// <summary>The file or folder, or null when there is none.</summary>
        public virtual SystemFile GetFile(string fileServer, string path)
        {
            SetRemoteServer(fileServer);
            var command = new Command("Get-Item");
            command.Parameters.Add("Path", path);
            command.Parameters.Add("Force");
            return ExecuteCommand(command, null, true).Select(ToSystemFile).FirstOrDefault();
        }

        public virtual FileCheckResult[] GetFilesAndDirectoriesRecursive(string path)
        {
            var command = new Command("Get-ChildItem");
            command.Parameters.Add("Path", path);
            command.Parameters.Add("Recurse");
            command.Parameters.Add("Force");
            return ExecuteCommand(command, null, true)
                .Select(ToSystemFile)
                .Select(f => new FileCheckResult { FullName = f.FullName, IsDirectory = f.IsDirectory })
                .ToArray();
        }

        /// <summary>Whether the folder's entries can be listed.</summary>
        public virtual bool IsDirectoryReadable(string path)
        {
            var command = new Command("Get-ChildItem");
            command.Parameters.Add("Path", path);
            var runspace = OpenRunspace();
            try
            {
                object[] errors;
                ExecuteCommandReturnErrors(runspace, command, out errors);
                return !errors.Any();
            }
            finally
            {
                CloseRunspace(runspace);
            }
        }

        public virtual void DeleteFile(string fileServer, string path)
        {
            SetRemoteServer(fileServer);
            var command = new Command("Remove-Item");
            command.Parameters.Add("Path", path);
            command.Parameters.Add("Force");
            ExecuteCommand(command);
        }

        #endregion

        #region Quotas

        /// <summary>The storage space's root folder, made if missing, with its quota.</summary>
        public virtual void UpdateStorageSettings(string fileServer, string fullPath, long qouteSizeBytes, QuotaType type)
        {
            CreateFolder(fileServer, fullPath);
            UpdateFolderQuota(fileServer, fullPath, qouteSizeBytes, type, null, null);
        }

        /// <summary>The storage space's root folder loses its quota; the folder and its share stay.</summary>
        public virtual void ClearStorageSettings(string fileServer, string fullPath, string uncPath)
        {
            UpdateFolderQuota(fileServer, fullPath, 0, QuotaType.Hard, null, null);
        }

        /// <summary>
        /// The folder's quota: hard, or soft for QuotaType.Soft; a size of 0 or less removes it. With an
        /// administrator's address and a percentage, the administrator is mailed when the use reaches it.
        /// </summary>
        public virtual void UpdateFolderQuota(string fileServer, string fullPath, long qouteSizeBytes, QuotaType type, string administratorEmail, int? limitPercent)
        {
            SetRemoteServer(fileServer);
            ExecuteScript(@"param($Path, $Size, $Soft, $Email, $Percent)
if ($Size -le 0) { Remove-FsrmQuota -Path $Path -Confirm:$false -ErrorAction SilentlyContinue; return }
$threshold = @()
if ($Email -and $Percent) {
    $action = New-FsrmAction -Type Email -MailTo $Email -Subject 'Quota threshold reached' -Body '[Quota Threshold]% of the quota of [Quota Path] is used.'
    $threshold = @(New-FsrmQuotaThreshold -Percentage $Percent -Action $action)
}
if (Get-FsrmQuota -Path $Path -ErrorAction SilentlyContinue) { Set-FsrmQuota -Path $Path -Size $Size -SoftLimit:$Soft -Threshold $threshold }
else { New-FsrmQuota -Path $Path -Size $Size -SoftLimit:$Soft -Threshold $threshold | Out-Null }",
                fullPath, qouteSizeBytes, type == QuotaType.Soft, administratorEmail, limitPercent);
        }

        /// <summary>The folder's quota, or null when it has none.</summary>
        public virtual Quota GetFolderQuota(string fileServer, string fullPath)
        {
            SetRemoteServer(fileServer);
            var command = new Command("Get-FsrmQuota");
            command.Parameters.Add("Path", fullPath);
            return ExecuteCommand(command, null, true).Any() ? new Quota() : null;
        }

        #endregion

        #region NTFS permissions

        /// <summary>Whether an allow or deny entry of the folder names the principal (name, domain\name, UPN or DN).</summary>
        public virtual bool IsUserHasNtfsPermissionsOnFolder(string uncPath, string principalName)
        {
            return ExecuteScript(@"param($Path, $Principal)
$sid = ([System.Security.Principal.NTAccount]$Principal).Translate([System.Security.Principal.SecurityIdentifier])
[bool]((Get-Acl -Path $Path).GetAccessRules($true, $true, [System.Security.Principal.SecurityIdentifier]) | Where-Object { $_.IdentityReference -eq $sid })",
                uncPath, principalName).Any(r => r.BaseObject is bool has && has);
        }

        /// <summary>Whether an entry of the folder names an account that no longer resolves (shown by its SID).</summary>
        public virtual bool IsNtfsPermissionsHasIssues(string uncPath)
        {
            return ExecuteScript(@"param($Path)
[bool]((Get-Acl -Path $Path).Access | Where-Object { $_.IdentityReference.Value -like 'S-1-*' })",
                uncPath).Any(r => r.BaseObject is bool has && has);
        }

        /// <summary>
        /// The accounts that the folder allows in, one each (Write when a rule lets it write); of the given accounts
        /// only, when some are given.
        /// </summary>
        public virtual UserPermission[] GetFolderNtfsPermissions(string fileServer, string fullPath, UserPermission[] permissions)
        {
            SetRemoteServer(fileServer);
            var wanted = (permissions ?? new UserPermission[0]).Select(p => p.AccountName).Where(n => !string.IsNullOrEmpty(n)).ToList();
            return ExecuteScript(@"param($Path)
(Get-Acl -Path $Path).Access | Where-Object { $_.AccessControlType -eq 'Allow' } | ForEach-Object {
    [pscustomobject]@{ Identity = $_.IdentityReference.Value; Write = [bool]($_.FileSystemRights -band [System.Security.AccessControl.FileSystemRights]::Write) } }",
                fullPath)
                .Select(r => new { Identity = GetPSObjectProperty(r, "Identity")?.ToString(), Write = GetPSObjectProperty(r, "Write") is bool w && w })
                .GroupBy(r => r.Identity, StringComparer.OrdinalIgnoreCase)
                .Select(g => new UserPermission { AccountName = g.Key.Split('\\').Last(), DisplayName = g.Key, Write = g.Any(r => r.Write) })
                .Where(p => wanted.Count == 0 || wanted.Contains(p.AccountName, StringComparer.OrdinalIgnoreCase))
                .ToArray();
        }

        /// <summary>
        /// The folder's own entries become the given accounts (Modify with Write, else ReadAndExecute, for the
        /// folder and what is under it); isProtected cuts it off its parent's entries, keeping copies of them with
        /// preserveInheritance. Answers the accounts that could not be set, each with the reason.
        /// </summary>
        public virtual string[] SetFolderNtfsPermissions(string fileServer, string fullPath, UserPermission[] permissions, bool isProtected, bool preserveInheritance)
        {
            SetRemoteServer(fileServer);
            var accounts = (permissions ?? new UserPermission[0]).ToArray();
            return ExecuteScript(@"param($Path, $Accounts, $Writes, $Protected, $Preserve)
$acl = Get-Acl -Path $Path
$acl.SetAccessRuleProtection($Protected, $Preserve)
$acl.Access | Where-Object { -not $_.IsInherited } | ForEach-Object { [void]$acl.RemoveAccessRule($_) }
for ($i = 0; $i -lt $Accounts.Count; $i++) {
    $rights = if ($Writes[$i]) { 'Modify' } else { 'ReadAndExecute' }
    try { $acl.AddAccessRule((New-Object System.Security.AccessControl.FileSystemAccessRule($Accounts[$i], $rights, 'ContainerInherit,ObjectInherit', 'None', 'Allow'))) }
    catch { ""$($Accounts[$i]): $($_.Exception.Message)"" }
}
Set-Acl -Path $Path -AclObject $acl",
                fullPath, accounts.Select(p => p.AccountName).ToArray(), accounts.Select(p => p.Write).ToArray(), isProtected, preserveInheritance)
                .Select(r => r.ToString())
                .ToArray();
        }

        #endregion

        #region Shares

        /// <summary>
        /// Shares the folder under the name, a share of that name being replaced: Full (also FullButNtfsRead, whose
        /// NTFS side is read only), Change and Read access for the accounts that have them.
        /// </summary>
        public virtual StorageSpaceFolderShare ShareFolder(string fileServer, string fullPath, string shareName, SharePermission[] accounts)
        {
            SetRemoteServer(fileServer);
            var runspace = OpenRunspace();
            try
            {
                if (GetSmbShare(shareName, runspace) != null)
                {
                    var remove = new Command("Remove-SmbShare");
                    remove.Parameters.Add("Name", shareName);
                    remove.Parameters.Add("Force");
                    ExecuteCommand(remove, runspace);
                }

                var command = new Command("New-SmbShare");
                command.Parameters.Add("Name", shareName);
                command.Parameters.Add("Path", fullPath);
                AddAccess(command, "FullAccess", accounts, a => a.Full || a.FullButNtfsRead);
                AddAccess(command, "ChangeAccess", accounts, a => a.Change && !a.Full && !a.FullButNtfsRead);
                AddAccess(command, "ReadAccess", accounts, a => a.Read && !a.Change && !a.Full && !a.FullButNtfsRead);
                ExecuteCommand(command, runspace);
            }
            finally
            {
                CloseRunspace(runspace);
            }

            var server = string.IsNullOrEmpty(RemoteServer) ? Environment.MachineName : RemoteServer;
            return new StorageSpaceFolderShare { Name = shareName, Path = fullPath, UncPath = $"\\\\{server}\\{shareName}" };
        }

        /// <summary>
        /// Shares the folder under the name for the accounts, each with full access to the share: what they may do
        /// in the folder is its NTFS permissions'.
        /// </summary>
        public virtual StorageSpaceFolderShare ShareFolderForAccounts(string fileServer, string fullPath, string shareName, string[] accountNames)
        {
            return ShareFolder(fileServer, fullPath, shareName,
                (accountNames ?? new string[0]).Select(n => new SharePermission { Name = n, Full = true }).ToArray());
        }

        /// <summary>The folder's shares are removed; the folder stays.</summary>
        public virtual void RemoveShare(string fileServer, string fullPath)
        {
            SetRemoteServer(fileServer);
            foreach (var name in GetShareNames(fullPath))
            {
                var command = new Command("Remove-SmbShare");
                command.Parameters.Add("Name", name);
                command.Parameters.Add("Force");
                ExecuteCommand(command);
            }
        }

        /// <summary>Access-based enumeration (a user sees only what he may open) on the folder's shares.</summary>
        public virtual void ShareSetAbeState(string fileServer, string path, bool enabled)
        {
            SetShares(fileServer, path, "FolderEnumerationMode", enabled ? "AccessBased" : "Unrestricted");
        }

        public virtual bool ShareGetAbeState(string fileServer, string path)
        {
            return GetShareValue(fileServer, path, "FolderEnumerationMode") == "AccessBased";
        }

        /// <summary>SMB encryption of the data the folder's shares carry.</summary>
        public virtual void ShareSetEncyptDataAccess(string fileServer, string path, bool enabled)
        {
            SetShares(fileServer, path, "EncryptData", enabled);
        }

        public virtual bool ShareGetEncyptDataAccessStatus(string fileServer, string path)
        {
            return string.Equals(GetShareValue(fileServer, path, "EncryptData"), bool.TrueString, StringComparison.OrdinalIgnoreCase);
        }

        private static void AddAccess(Command command, string parameter, SharePermission[] accounts, Func<SharePermission, bool> has)
        {
            var names = (accounts ?? new SharePermission[0]).Where(has).Select(a => a.Name).ToArray();
            if (names.Any())
            {
                command.Parameters.Add(parameter, names);
            }
        }

        /// <summary>The names of the shares whose folder is the path.</summary>
        protected virtual List<string> GetShareNames(string path)
        {
            return ExecuteCommand(new Command("Get-SmbShare"), null, true)
                .Where(s => string.Equals(GetPSObjectProperty(s, "Path")?.ToString()?.TrimEnd('\\'), path?.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase))
                .Select(s => GetPSObjectProperty(s, "Name")?.ToString())
                .ToList();
        }

        private void SetShares(string fileServer, string path, string parameter, object value)
        {
            SetRemoteServer(fileServer);
            foreach (var name in GetShareNames(path))
            {
                var command = new Command("Set-SmbShare");
                command.Parameters.Add("Name", name);
                command.Parameters.Add(parameter, value);
                command.Parameters.Add("Force");
                ExecuteCommand(command);
            }
        }

        /// <summary>The value of the folder's first share, as text; null when the folder has no share.</summary>
        private string GetShareValue(string fileServer, string path, string property)
        {
            SetRemoteServer(fileServer);
            var name = GetShareNames(path).FirstOrDefault();
            return name == null ? null : GetPSObjectProperty(GetSmbShare(name, null), property)?.ToString();
        }

        #endregion

        protected virtual bool PathExists(string path, string pathType)
        {
            var command = new Command("Test-Path");
            command.Parameters.Add("Path", path);
            command.Parameters.Add("PathType", pathType);
            var result = ExecuteCommand(command).FirstOrDefault();
            return result != null && result.BaseObject is bool exists && exists;
        }

        /// <summary>A file or folder as Get-Item and Get-ChildItem give it.</summary>
        protected SystemFile ToSystemFile(PSObject item)
        {
            var isDirectory = GetPSObjectProperty(item, "PSIsContainer") is bool container && container;
            return new SystemFile
            {
                Name = GetPSObjectProperty(item, "Name")?.ToString(),
                FullName = GetPSObjectProperty(item, "FullName")?.ToString(),
                IsDirectory = isDirectory,
                Size = isDirectory ? 0 : Convert.ToInt64(GetPSObjectProperty(item, "Length") ?? 0L),
                Changed = GetPSObjectProperty(item, "LastWriteTime") is DateTime changed ? changed : DateTime.MinValue
            };
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Azure.Storage.Sas;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using ExchangeAccountArchive = TalleRex.Providers.Base.HostedSolution.ExchangeAccountArchive;
using ExchangeAccountArchiveTypes = TalleRex.Providers.Base.HostedSolution.ExchangeAccountArchiveTypes;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using Letter = TalleRex.EnterpriseServer.Code.MailTemplate.Extensions.RemoveUsersArchivesLetterExtension;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>
/// The maintenance of the mailbox archives (RemoveUsersArchivesTask) and the download link of an archive kept as an
/// Azure blob. An archive file lies in a storage-space folder of its organization or, where its path is an http(s)
/// address, in the Azure storage account of the organization owner's AzureBlobConnectionPolicy (the connection the
/// panel's other blobs use). An export still running keeps a "&lt;path&gt;.process" marker beside its file.
/// </summary>
public partial class OrganizationController
{
    private const string ProcessMarkerSuffix = ".process";

    /// <summary>
    /// Goes through the mailbox archives of the organization (every organization when organizationId is 0) and writes
    /// one task-log line per archive it acts on, "rule|path|organization|user|user type", which the task's letter and
    /// report read: archives still processing after the given days, files no longer there, empty archives, archives
    /// older than the organization's MaxUsersArchivesAge (days; else the first value of the owner's Exchange policy
    /// OrgUsersArchivesPolicy), and the files of the Archive and Archiving folders (or of the blob folders the
    /// organization's archives lie in) that no archive records, imported for the user whose name starts the file name.
    /// In test mode nothing is changed.
    /// </summary>
    public void ArchiveMaintenance(ArchiveMaintenanceOptions archiveMaintenanceOptions, bool isTestMode, int organizationId)
    {
        var options = archiveMaintenanceOptions ?? new ArchiveMaintenanceOptions();
        var organizations = organizationId > 0 ? new[] { GetOrganization(organizationId) } : GetAllOrganizations();
        foreach (var org in organizations.Where(o => o != null))
        {
            try
            {
                ArchiveMaintenance(options, isTestMode, org);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(Letter.ErrorMessagePrefix + "Archives of organization " + org.OrganizationId + " not maintained: " + ex.Message);
            }
        }
    }

    private void ArchiveMaintenance(ArchiveMaintenanceOptions options, bool isTestMode, Organization org)
    {
        var blobConnection = ArchiveBlobConnection(org);
        var accounts = GetOrganizationAccounts(org.Id);
        var archives = accounts.SelectMany(a => GetExchangeAccountArchives(a.AccountId)
            .Where(r => r.Type == ExchangeAccountArchiveTypes.Mailbox).Select(r => (Account: a, Archive: r))).ToList();
        var maxAgeDays = ArchivesMaxAgeDays(org);

        foreach (var (account, archive) in archives)
        {
            try
            {
                var path = archive.ArchivePath;
                if (!archive.IsAzureBlobLocation && ArchiveFileExists(org.Id, path + ProcessMarkerSuffix, blobConnection))
                {
                    if (options.RemoveProcessingArchives && archive.Date < DateTime.Now.AddDays(-options.RemoveProcessingArchivesOlderThanDays))
                    {
                        WriteArchiveRecord(Letter.OldProcessArchivePrefix, path, org, account);
                        if (!isTestMode)
                        {
                            DeleteArchiveFile(org.Id, path + ProcessMarkerSuffix, blobConnection);
                            RemoveArchive(org.Id, account, archive, blobConnection);
                        }
                    }
                    continue;
                }

                if (!ArchiveFileExists(org.Id, path, blobConnection))
                {
                    WriteArchiveRecord(Letter.NotAvailableArchiveFilePrefix, path, org, account);
                    continue;
                }

                var empty = options.RemoveEmptyArchives && ArchiveFileSize(org.Id, path, blobConnection) == 0;
                var expired = options.RemoveArchivesOlderThan && maxAgeDays > 0 && archive.Date < DateTime.Now.AddDays(-maxAgeDays);
                if (empty || expired)
                {
                    WriteArchiveRecord(Letter.RemovedArchiveRecordPrefix, path, org, account);
                    if (!isTestMode)
                        RemoveArchive(org.Id, account, archive, blobConnection);
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(Letter.ErrorMessagePrefix + "Archive " + archive.ArchivePath + ": " + ex.Message);
            }
        }

        var known = new HashSet<string>(archives.Select(a => a.Archive.ArchivePath).Where(p => p != null), StringComparer.OrdinalIgnoreCase);
        if (options.ImportArchivesFromStorage)
        {
            var files = new[] { FolderType.Archive, FolderType.Archiving }
                .SelectMany(t => _cynedexCloudFoldersController.Value.GetEnterpriseFoldersFast(org.Id, t) ?? new List<StorageSpaceFolder>())
                .Where(f => !string.IsNullOrEmpty(f.UncPath))
                .SelectMany(f => (StorageSpaces.GetArchivesFileInfo(f.StorageSpaceId, f.UncPath) ?? Array.Empty<TalleRex.Providers.Base.OS.SystemFile>())
                    .Select(file => (Path: f.UncPath.TrimEnd('\\') + "\\" + file.Name, file.Name, Date: file.Changed, file.Size)))
                .ToList();
            var processing = new HashSet<string>(files.Where(f => f.Path.EndsWith(ProcessMarkerSuffix, StringComparison.OrdinalIgnoreCase))
                .Select(f => f.Path.Substring(0, f.Path.Length - ProcessMarkerSuffix.Length)), StringComparer.OrdinalIgnoreCase);
            ImportArchives(files.Where(f => !processing.Contains(f.Path)), Letter.ArchiveImportedFromLocalStoragePrefix, org, accounts, known, isTestMode);
        }

        if (options.ImportArchivesFromBlob)
        {
            var blobFolders = archives.Where(a => a.Archive.IsAzureBlobLocation)
                .Select(a => a.Archive.ArchivePath.Substring(0, a.Archive.ArchivePath.LastIndexOf('/') + 1))
                .Distinct(StringComparer.OrdinalIgnoreCase);
            foreach (var folderUrl in blobFolders)
            {
                var folder = new BlobUriBuilder(new Uri(folderUrl));
                var container = new BlobContainerClient(ArchiveBlobConnectionOrThrow(blobConnection, folderUrl), folder.BlobContainerName);
                var blobs = container.GetBlobs(BlobTraits.None, BlobStates.None, folder.BlobName, default)
                    .Where(b => b.Name.IndexOf('/', (folder.BlobName ?? "").Length) < 0)
                    .Select(b => (Path: folderUrl + b.Name.Substring((folder.BlobName ?? "").Length), Name: b.Name.Substring((folder.BlobName ?? "").Length),
                        Date: (b.Properties.CreatedOn ?? b.Properties.LastModified ?? DateTimeOffset.Now).LocalDateTime, Size: b.Properties.ContentLength ?? 0));
                ImportArchives(blobs, Letter.ArchiveImportedFromBlobPrefix, org, accounts, known, isTestMode);
            }
        }
    }

    /// <summary>Records each archive file (.pst) that no archive holds for the account it belongs to, or reports it unmatched.</summary>
    private void ImportArchives(IEnumerable<(string Path, string Name, DateTime Date, long Size)> files, string prefix, Organization org,
        List<OrganizationUser> accounts, HashSet<string> known, bool isTestMode)
    {
        foreach (var file in files.Where(f => f.Name.EndsWith(".pst", StringComparison.OrdinalIgnoreCase) && !known.Contains(f.Path)))
        {
            var account = ArchiveFileOwner(file.Name, accounts);
            if (account == null)
            {
                WriteArchiveRecord(Letter.ArchiveUnmatchedPrefix, file.Path, org, null);
                continue;
            }
            WriteArchiveRecord(prefix, file.Path, org, account);
            if (!isTestMode)
                AddExchangeAccountArchive(new ExchangeAccountArchive
                {
                    AccountId = account.AccountId,
                    Name = file.Name,
                    ArchivePath = file.Path,
                    Date = file.Date,
                    Type = ExchangeAccountArchiveTypes.Mailbox,
                    Size = file.Size
                });
            known.Add(file.Path);
        }
    }

    /// <summary>
    /// The account an archive file was written for: its name is "msol-&lt;address&gt;-&lt;date&gt;-&lt;time&gt;.pst" (the
    /// Microsoft 365 export) or "&lt;account name&gt;_&lt;date and time&gt;.pst" (the Exchange export); the longest name of an
    /// account (address, user principal name or account name) that starts it, followed by '-' or '_', wins.
    /// </summary>
    internal static OrganizationUser ArchiveFileOwner(string fileName, IEnumerable<OrganizationUser> accounts)
    {
        var name = fileName.StartsWith("msol-", StringComparison.OrdinalIgnoreCase) ? fileName.Substring(5) : fileName;
        return accounts
            .Select(a => (Account: a, Length: new[] { a.PrimaryEmailAddress, a.UserPrincipalName, a.AccountName }
                .Where(n => !string.IsNullOrEmpty(n) && name.Length > n.Length && name.StartsWith(n, StringComparison.OrdinalIgnoreCase)
                    && (name[n.Length] == '-' || name[n.Length] == '_'))
                .Select(n => n.Length).DefaultIfEmpty(0).Max()))
            .Where(m => m.Length > 0)
            .OrderByDescending(m => m.Length)
            .Select(m => m.Account)
            .FirstOrDefault();
    }

    /// <summary>A signed read link of an archive kept as a blob (an hour long); null for an archive on a file share.</summary>
    public Uri GetArchiveFileSasUri(int itemId, int deleteAccountId, int archiveId)
    {
        var archive = GetExchangeAccountArchives(itemId, deleteAccountId).FirstOrDefault(a => a.Id == archiveId)
            ?? throw new InvalidOperationException("Archive " + archiveId + " of account " + deleteAccountId + " not found.");
        if (!archive.IsAzureBlobLocation)
            return null;
        var blob = ArchiveBlob(ArchiveBlobConnection(GetOrganization(itemId)), archive.ArchivePath);
        if (!blob.CanGenerateSasUri)
            throw new InvalidOperationException("The Azure blob connection of AzureBlobConnectionPolicy holds no account key to sign a link with.");
        return blob.GenerateSasUri(BlobSasPermissions.Read, DateTimeOffset.UtcNow.AddHours(1));
    }

    private int ArchivesMaxAgeDays(Organization org)
    {
        var age = GetOrganizationGeneralSettings(org.Id)?.MaxUsersArchivesAge;
        if (age.HasValue)
            return age.Value;
        var policy = _userController.Value.GetUserSettings(_packageController.Value.GetPackage(org.PackageId).UserId, UserSettings.EXCHANGE_POLICY);
        var ages = policy?.GetIntArray(UserSettings.ORG_USERS_ARCHIVES_POLICY, ';') ?? Array.Empty<int>();
        return ages.Length > 0 ? ages[0] : 0;
    }

    private string ArchiveBlobConnection(Organization org)
        => _userController.Value.GetUserSettings(_packageController.Value.GetPackage(org.PackageId).UserId, UserSettings.AZURE_BLOB_CONNECTION_POLICY)?
            [UserSettings.DOCUMENTATION_AZURE_BLOB_CONNECTION];

    private static string ArchiveBlobConnectionOrThrow(string connection, string path)
        => string.IsNullOrEmpty(connection)
            ? throw new InvalidOperationException("The archive " + path + " is a blob, and AzureBlobConnectionPolicy names no Azure blob connection.")
            : connection;

    private static BlobClient ArchiveBlob(string connection, string path)
    {
        var blob = new BlobUriBuilder(new Uri(path));
        return new BlobClient(ArchiveBlobConnectionOrThrow(connection, path), blob.BlobContainerName, blob.BlobName);
    }

    private static bool IsBlobPath(string path)
        => new ExchangeAccountArchive { ArchivePath = path }.IsAzureBlobLocation;

    private bool ArchiveFileExists(int itemId, string path, string blobConnection)
    {
        if (IsBlobPath(path))
            return ArchiveBlob(blobConnection, path).Exists().Value;
        var folder = ArchiveSpaceFolder(itemId, path);
        return folder != null && StorageSpaces.StorageSpaceFileOrFolderExist(folder.StorageSpaceId, path)?.Value == true;
    }

    private long? ArchiveFileSize(int itemId, string path, string blobConnection)
        => IsBlobPath(path) ? ArchiveBlob(blobConnection, path).GetProperties().Value.ContentLength : GetLocalArchiveFileSize(itemId, path);

    private void DeleteArchiveFile(int itemId, string path, string blobConnection)
    {
        if (IsBlobPath(path))
            ArchiveBlob(blobConnection, path).DeleteIfExists();
        else
            StorageSpaces.DeleteFile(ArchiveSpaceId(itemId, path), path);
    }

    /// <summary>Deletes the archive's file (when it is still there), then its row.</summary>
    private void RemoveArchive(int itemId, OrganizationUser account, ExchangeAccountArchive archive, string blobConnection)
    {
        if (ArchiveFileExists(itemId, archive.ArchivePath, blobConnection))
            DeleteArchiveFile(itemId, archive.ArchivePath, blobConnection);
        RemoveExchangeAccountArchiveFromDb(account.AccountId, archive.Id);
    }

    private void WriteArchiveRecord(string rule, string path, Organization org, OrganizationUser account)
        => _taskManager.Write(string.Join("|", rule, path, org.OrganizationId, account?.UserPrincipalName ?? "", account?.AccountType.ToString() ?? ""));
}

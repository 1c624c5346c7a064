using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.OS;
using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using ExchangeAccountArchive = TalleRex.Providers.Base.HostedSolution.ExchangeAccountArchive;
using ExchangeAccountArchiveTypes = TalleRex.Providers.Base.HostedSolution.ExchangeAccountArchiveTypes;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>
/// The files of the mailbox archives (ExchangeAccountsArchives rows by their ID): each lies in a folder of the
/// organization's storage spaces (its Archive, Archiving or PST library folder, whose UNC path starts the archive's path) and is read,
/// described and deleted through that space's StorageSpaceServices calls.
/// </summary>
public partial class OrganizationController
{
    public ExchangeAccountArchive GetExchangeAccountArchivesById(int accountId, int archiveId)
        => GetExchangeAccountArchives(accountId).FirstOrDefault(a => a.Id == archiveId);

    public byte[] GetArchiveFileBinaryChunkById(int packageId, int itemId, int deleteAccountId, int archiveId, long offset, int length)
    {
        var archive = ArchiveOf(deleteAccountId, archiveId);
        return StorageSpaces.GetFileBinaryChunk(ArchiveSpaceId(itemId, archive.ArchivePath), archive.ArchivePath, offset, length);
    }

    public SystemFile GetMailboxArchiveFileInfo(int packageId, int itemId, int deleteAccountId, int archiveId)
    {
        var archive = ArchiveOf(deleteAccountId, archiveId);
        return StorageSpaces.GetArchiveFileInfo(ArchiveSpaceId(itemId, archive.ArchivePath), archive.ArchivePath);
    }

    /// <summary>Deletes the archive's file from its storage space (when it is still there), then its row.</summary>
    public void RemoveExchangeAccountArchive(int packageId, int itemId, int deleteAccountId, int archiveId)
    {
        var archive = ArchiveOf(deleteAccountId, archiveId);
        var spaceId = ArchiveSpaceId(itemId, archive.ArchivePath);
        if (StorageSpaces.StorageSpaceFileOrFolderExist(spaceId, archive.ArchivePath)?.Value == true)
            StorageSpaces.DeleteFile(spaceId, archive.ArchivePath);
        RemoveExchangeAccountArchiveFromDb(deleteAccountId, archiveId);
    }

    /// <summary>The size of a file in the organization's storage spaces; null when it is in none of them or not there.</summary>
    public long? GetLocalArchiveFileSize(int itemId, string archivePath)
    {
        var folder = ArchiveSpaceFolder(itemId, archivePath);
        return folder == null ? null : StorageSpaces.GetArchiveFileInfo(folder.StorageSpaceId, archivePath)?.Size;
    }

    /// <summary>
    /// Removes the eDiscovery search results (archives of that type) whose download links have expired: the result is
    /// published with a link valid for the eDiscovery policy's LinkExpirationHours (168 when unset) from its date.
    /// </summary>
    public void CleanupExpiredEDiscoverySearchResults()
    {
        var hours = _userController.Value.GetUserSettings(1, 1, UserSettings.EDISCOVERY_POLICY)
            .GetInt(UserSettings.EDISCOVERY_POLICY_LINK_EXPIRATION_HOURS, 168);
        var expiredBefore = DateTime.UtcNow.AddHours(-hours);

        List<(int AccountId, int Id)> expired;
        using (var db = _dbContextFactory.Value.Create())
            expired = db.ExchangeAccountsArchives
                .Where(a => a.Type == (int)ExchangeAccountArchiveTypes.EDiscoverySearchResult && a.Date < expiredBefore)
                .Select(a => new { a.AccountId, a.ID }).ToList()
                .Select(a => (a.AccountId, a.ID)).ToList();

        foreach (var (accountId, archiveId) in expired)
        {
            try
            {
                var account = GetAccountById(accountId);
                if (account == null)
                    RemoveExchangeAccountArchiveFromDb(accountId, archiveId);
                else
                    RemoveExchangeAccountArchive(0, account.ItemId, accountId, archiveId);
                _taskManager.Write($"eDiscovery search result {archiveId} of account {accountId} removed");
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"eDiscovery search result {archiveId} of account {accountId} was not removed");
            }
        }
    }

    public void UpdateExchangeAccountArchiveSizeIfNeed(int archiveId, long size)
    {
        using var db = _dbContextFactory.Value.Create();
        var row = db.ExchangeAccountsArchives.FirstOrDefault(a => a.ID == archiveId);
        if (row == null || row.Size == size)
            return;
        row.Size = size;
        db.SaveChanges();
    }

    /// <summary>The path is stored encrypted, as RewriteArchiveFolderPaths (TalleRex.EnterpriseServer.DataBase Migration 2153) stores it.</summary>
    public void UpdateExchangeAccountArchivePath(int archiveId, string newArchivePath, long size)
    {
        using var db = _dbContextFactory.Value.Create();
        var updated = db.OpenCryptoKey(() => db.Database.ExecuteSql(
            $"UPDATE ExchangeAccountsArchives SET ArchivePath = dbo.CYNEDEXEncryptString({newArchivePath}), Size = {size} WHERE ID = {archiveId}"));
        if (updated == 0)
            throw new InvalidOperationException("Archive " + archiveId + " not found.");
    }

    /// <summary>
    /// Points the archives of each organization at its Archive folder in the storage space (made by CreateNewArchiveFolders):
    /// each archive keeps its file name under the folder's UNC path. An organization that fails is logged and named in
    /// the error raised after all were tried.
    /// </summary>
    public void RewriteArchiveFolderPaths(int spaceId, int[] orgIds)
    {
        var failed = new List<int>();
        foreach (var orgId in orgIds ?? Array.Empty<int>())
        {
            try
            {
                var org = GetOrganization(orgId) ?? throw new InvalidOperationException("Organization " + orgId + " not found.");
                var folder = GetOrCreateSpaceFolder(org, spaceId, FolderType.Archive, null);
                _dataProvider.RewriteArchiveFolderPaths(org.Id, folder.UncPath.TrimEnd('\\') + "\\");
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "The archive paths of organization " + orgId + " were not rewritten.");
                failed.Add(orgId);
            }
        }
        if (failed.Count > 0)
            throw new InvalidOperationException("The archive paths of organizations " + string.Join(", ", failed) + " were not rewritten.");
    }

    /// <summary>The size of the archive at that path of the user's account, read from its file in the storage space.</summary>
    public void UpdateExchangeAccountArchiveSize(int itemId, string userPrincipalName, string storePath)
    {
        var account = GetOrganizationAccounts(itemId).FirstOrDefault(a => string.Equals(a.UserPrincipalName, userPrincipalName, StringComparison.OrdinalIgnoreCase));
        var archive = account == null ? null : GetExchangeAccountArchives(account.AccountId)
            .FirstOrDefault(a => string.Equals(a.ArchivePath, storePath, StringComparison.OrdinalIgnoreCase));
        var size = archive == null ? null : GetLocalArchiveFileSize(itemId, storePath);
        if (size.HasValue)
            UpdateExchangeAccountArchiveSizeIfNeed(archive.Id, size.Value);
    }

    /// <summary>
    /// Starts the export of the account's mailbox to a PST in the organization's Archive folder (the Exchange server's
    /// export request, ExchangeServerController.ExportMailBox) and records it as the account's archive; null when the
    /// export was refused. The archive's size is 0 until the export has written the file.
    /// </summary>
    public StorageSpaceFileItem ExportMailbox(Organization organization, ExchangeAccount account, int itemId)
        => ExportMailbox(itemId, null, organization, account);

    /// <summary>As ExportMailbox, under the batch name the caller polls (ExchangeServerController.IsExportMailboxCompleted).</summary>
    public StorageSpaceFileItem ExportMailboxAsync(int itemId, string batchName, Organization org, ExchangeAccount account)
        => ExportMailbox(itemId, batchName, org, account);

    private StorageSpaceFileItem ExportMailbox(int itemId, string batchName, Organization org, ExchangeAccount account)
    {
        var folder = GetOrCreateSpaceFolder(org, null, FolderType.Archive, null);
        var fileName = (account.AccountName ?? account.UserPrincipalName) + "_" + DateTime.Now.ToString("yyyyMMddHHmmss", global::System.Globalization.CultureInfo.InvariantCulture) + ".pst";
        var path = folder.UncPath.TrimEnd('\\') + "\\" + fileName;
        if (_exchangeServerController.Value.ExportMailBox(itemId, batchName, account.AccountId, path, false) < 0)
            return null;

        var archiveId = AddExchangeAccountArchive(new ExchangeAccountArchive
        {
            AccountId = account.AccountId,
            Name = fileName,
            ArchivePath = path,
            Date = DateTime.Now,
            Type = ExchangeAccountArchiveTypes.Mailbox
        });
        return new StorageSpaceFileItem { Id = (int)archiveId, FileName = fileName, StoragePath = path, FolderName = folder.Name };
    }

    private ICynedexStorageSpacesController StorageSpaces => _serviceProvider.GetRequiredService<ICynedexStorageSpacesController>();

    private ExchangeAccountArchive ArchiveOf(int accountId, int archiveId)
        => GetExchangeAccountArchivesById(accountId, archiveId)
            ?? throw new InvalidOperationException("Archive " + archiveId + " of account " + accountId + " not found.");

    /// <summary>The organization's Archive, Archiving or PST library folder that holds the path (its UNC path starts the path).</summary>
    private StorageSpaceFolder ArchiveSpaceFolder(int itemId, string path)
        => new[] { FolderType.Archive, FolderType.Archiving, FolderType.PstLibrary }
            .SelectMany(t => _cynedexCloudFoldersController.Value.GetEnterpriseFoldersFast(itemId, t) ?? new List<StorageSpaceFolder>())
            .FirstOrDefault(f => !string.IsNullOrEmpty(f.UncPath) && path != null
                && path.StartsWith(f.UncPath.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase));

    private int ArchiveSpaceId(int itemId, string path)
        => (ArchiveSpaceFolder(itemId, path)
            ?? throw new InvalidOperationException("The archive " + path + " lies in none of the organization's storage-space folders.")).StorageSpaceId;
}

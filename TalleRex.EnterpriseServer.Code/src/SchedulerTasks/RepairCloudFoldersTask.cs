/*
 * Runs as a scheduled task that audits the cloud folders of every organization in the task's
 * package and, unless the FIND_ERRORS_ONLY parameter is true, repairs the permissions it finds
 * wrong. DoWorkAsync gathers each organization's system, personal and archive folders. It passes
 * each folder to CheckArchiveFolder or CheckFolder, retrying failures, and adds per-folder
 * findings to an organization log, then to a run log. CheckArchiveFolder compares share and NTFS
 * entries against fixed account lists using the four static Get*Permissions helpers. CheckFolder
 * cross-checks WebDAV rules against NTFS entries. Storage-space services are cached for the whole
 * run, and the combined log is mailed when an EMAIL address is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.SharePointOnline;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.OS;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;
/// <summary>
/// Scheduler task whose dependencies mostly arrive as Defer wrappers and are read through Value
/// only when a step needs them; the task manager is used directly for logging, parameters and
/// interruption points.
/// </summary>
public class RepairCloudFoldersTask(
    Defer<IOrganizationController> organizationController,
    Defer<ICynedexCloudFoldersController> enterpriseStorageController,
    Defer<IUserController> userController,
    Defer<IPackageController> packageController,
    ITaskManager taskManager,
    Defer<IMailHelper> mailHelper,
    Defer<ICynedexStorageSpacesController> storageSpacesController,
    Defer<ISharePointOnlineController> sharePointOnlineController
) : SchedulerTask
{
    /// <summary>
    /// Task parameter holding the address that receives the summary mail; an empty value means no
    /// mail is sent.
    /// </summary>
    private static readonly string EMAIL = "EMAIL";
    /// <summary>
    /// Task parameter that, when parsed as true, makes every check report problems without changing
    /// any permissions.
    /// </summary>
    private static readonly string FIND_ERRORS_ONLY = "FIND_ERRORS_ONLY";

    public override async Task DoWorkAsync()
    {
        await Task.CompletedTask;
        try
        {
            taskManager.Write("Start RepairCloudFoldersTask");

            // The top task supplies the package id and the parameter values for this run.
            var task = taskManager.TopTask;
            // The package owner is passed to SendMessage, which uses its mail settings and logs
            // its address as "from".
            var user = packageController.Value.GetPackageOwner(task.PackageId);
            taskManager.WriteParameter("user", user.Username);
            var email = task.GetParamValue(EMAIL).ToString();
            // A missing value falls back to false, so the task repairs by default.
            var findErrorsOnly = EsCodeCommonUtils.ParseBool(task.GetParamValue(FIND_ERRORS_ONLY), false);

            taskManager.WriteParameter("email", email);
            taskManager.WriteParameter("findErrorsOnly", findErrorsOnly);

            // Accumulates only organizations that produced findings; its emptiness later decides
            // the "No issues found." summary.
            var log = new StringBuilder();

            // Cache keyed by storage space id and shared by all organizations in this run, so each
            // storage space's service and file server are looked up only once.
            var storageDict = new Dictionary<int, CachedSsService>();

            foreach (var org in organizationController.Value.GetOrganizations(task.PackageId, true))
            {
                var orgLog = new StringBuilder();

                taskManager.InterruptionPoint();

                // Tags every folder with its kind so the switch below can route it. Only System,
                // HomeFolder and Archive tags are produced here.
                var folders =
                    enterpriseStorageController.Value.GetEnterpriseFolders(org.Id, false)
                        .Select(x => new KeyValuePair<FolderType, SystemFile>(FolderType.System, x))
                        .Union(enterpriseStorageController.Value.GetPersonalFolders(org.Id, false).Select(x => new KeyValuePair<FolderType, SystemFile>(FolderType.HomeFolder, x)))
                        .Union(enterpriseStorageController.Value.GetArchiveFolders(org.Id).Select(x => new KeyValuePair<FolderType, SystemFile>(FolderType.Archive, x))).ToArray();

                if (folders.Any())
                {
                    taskManager.Write(
                        $"Org {org.Name} (Id: {org.Id}) has {folders.Length} cloud folders.");
                    foreach (var (folderType, folder) in folders)
                    {
                        string folderBody;
                        // Checked before each folder, so a cancelled run stops between folders
                        // rather than after a whole organization.
                        taskManager.InterruptionPoint();
                        try
                        {
                            // Reset per folder. A failed attempt appends error text to this
                            // variable, and a later successful attempt assigns the check result
                            // and replaces that text.
                            folderBody = null;
                            // The callback returns true on success and false after a failure it
                            // has logged. Attempt 5 or later rethrows instead, and that exception
                            // reaches the catch below, which records the folder as failed.
                            TalleRex.Providers.Base.Common.Utils.RepeatingRunAttempts(5, 10_000, attemptNumber =>
                            {
                                try
                                {
                                    // A cache miss, including a storage space that cannot be
                                    // found, throws inside the attempt and is retried like any
                                    // other failure.
                                    if (!storageDict.ContainsKey(folder.StorageSpaceId))
                                    {
                                        var ssl = storageSpacesController.Value.GetStorageSpaceLiteById(folder.StorageSpaceId);
                                        if (ssl == null)
                                            throw new Exception($"Storage space with id={folder.StorageSpaceId} not found");

                                        storageDict.Add(folder.StorageSpaceId, new CachedSsService()
                                        {
                                            Service = storageSpacesController.Value.GetStorageSpaceService(ssl.ServiceId),
                                            FileServer = storageSpacesController.Value.GetFileServer(ssl.VolumeId),
                                        });
                                        // Logged once per newly cached storage space, naming the
                                        // service URL and the file server.
                                        taskManager.Write($"Added Storage Service Cache '{storageDict[folder.StorageSpaceId].Service.ServerUrl}' for File Server '{storageDict[folder.StorageSpaceId].FileServer}'.");
                                    }

                                    // Archive folders get the share and NTFS ACL check; every
                                    // other kind gets the WebDAV-versus-NTFS check.
                                    folderBody = folderType switch
                                    {
                                        FolderType.HomeFolder => CheckFolder(storageDict[folder.StorageSpaceId], org, findErrorsOnly, folder),
                                        FolderType.Archive => CheckArchiveFolder(storageDict[folder.StorageSpaceId], findErrorsOnly, folder),
                                        FolderType.System => CheckFolder(storageDict[folder.StorageSpaceId], org, findErrorsOnly, folder),
                                        FolderType.Profile => CheckFolder(storageDict[folder.StorageSpaceId], org, findErrorsOnly, folder),
                                        FolderType.RedirectedFolder => CheckFolder(storageDict[folder.StorageSpaceId], org, findErrorsOnly, folder),
                                        FolderType.MappedDocument => CheckFolder(storageDict[folder.StorageSpaceId], org, findErrorsOnly, folder),
                                        _ => throw new ArgumentOutOfRangeException(nameof(folderType), folderType, "Unknown folder type")
                                    };
                                    return true;

                                }
                                catch (Exception e)
                                {
                                    if (attemptNumber >= 5) throw;

                                    // Appending to a null string yields the new text, so the first
                                    // failure starts the body with this message.
                                    folderBody += $"Error in {folder.Name}, path '{folder.FullName}', UNC path '{folder.UncPath}' folder:\n {e.Message}, {e.StackTrace}.\n\n";
                                    taskManager.WriteWarning($"CheckFolder. FailAttempt {attemptNumber}");
                                    taskManager.WriteWarning($"Error in folder {folder.FullName}. Skip. {e.Message}, {e.StackTrace}");

                                    return false;
                                }
                            });

                            // An empty result means the folder check found nothing, so the folder
                            // is left out of the report; any non-empty text, including retry
                            // errors, is reported.
                            if (folderBody != "")
                            {
                                orgLog.AppendLine($"Folder: {folder.Name}, path '{folder.FullName}', UNC path '{folder.UncPath}'.");
                                orgLog.AppendLine(folderBody);
                                orgLog.AppendLine("\n");
                            }
                        }
                        catch (Exception ex)
                        {
                            taskManager.WriteError(ex);
                            // Dots in the folder's domain are written as "[.]" in the report text.
                            orgLog.Append(
                                $"Folder {folder.Name}, path '{folder.FullName}', UNC path '{folder.UncPath}' has error:{(!string.IsNullOrEmpty(folder.Domain) ? "; Domain: " + folder.Domain.Replace(".", "[.]", StringComparison.InvariantCulture) : string.Empty)}.\r\n {ex.Message}.\r\n{ex.StackTrace}");
                            orgLog.AppendLine("\n");
                        }
                    }

                    // Groups the organization's drive maps by drive letter and path and keeps
                    // groups with more than one member, so each duplicated pair is reported once.
                    // Two maps of H: to the same path give a single line.
                    foreach (var i in organizationController.Value.GetOrganizationProxy(org.ServiceId).GetDriveMaps(org.OrganizationId)
                                 .Select(x => new { x.DriveLetter, x.Path })
                                 .GroupBy(x => new { x.DriveLetter, x.Path }).Where(x => x.Count() > 1).ToArray().Select(x => x.Key))
                    {
                        orgLog.Append("Folder has duplicate mappings: ");
                        orgLog.AppendLine(
                            $"{i.Path.Replace(".", "[.]", StringComparison.InvariantCulture)} ({i.DriveLetter}).");
                    }

                    // Organizations with no folder findings and no duplicate mappings add nothing
                    // to the run log.
                    if (orgLog.Length != 0)
                    {
                        log.AppendLine(
                            $"Organization: {org.Name.Replace(".", "[.]", StringComparison.InvariantCulture)}");
                        log.AppendLine(orgLog.ToString());
                    }
                }
            }

            // The mail is sent only when an address was given. The closing line states whether
            // issues were absent, only found, or fixed, and the "fixed" wording is chosen from the
            // mode alone, not from the outcome of each repair.
            if (!string.IsNullOrEmpty(email))
            {
                if (log.Length == 0)
                    log.AppendLine("No issues found.");
                else
                    if (findErrorsOnly)
                    log.AppendLine("Find errors only mode. Issues were not fixed.");
                else
                    log.AppendLine("Issues were fixed.");
                log.AppendLine("See Audit Log for more detail.");
                // Runs after all organizations are processed, so one mail covers the whole
                // package.
                SendMessage(user, email, log.ToString());
            }
        }
        catch (OperationCanceledException) { throw; }
        catch (Exception ex)
        {
            // Any other failure is logged and swallowed so that the end marker below is still
            // written; cancellation is rethrown above instead.
            taskManager.WriteError(ex);
        }

        taskManager.Write("End RepairCloudFoldersTask");
    }

    /// <summary>
    /// Compares an archive folder's share and NTFS entries with fixed accepted lists. It reports
    /// excessive and missing entries and, unless findErrorsOnly is set, revokes or grants them,
    /// returning the accumulated report text.
    /// </summary>
    private string CheckArchiveFolder(CachedSsService ss, bool findErrorsOnly, SystemFile folder)
    {
        // users which should not be modified because they could be original folder owners (Domain Admins like in case of Users created via AD/Azure AD sync), etc.
        string[] excludeUsers =
        new WellKnownSidType[]
        {
            WellKnownSidType.BuiltinAdministratorsSid,
            WellKnownSidType.BuiltinUsersSid,
            WellKnownSidType.CreatorOwnerSid,
            WellKnownSidType.LocalSystemSid,
            WellKnownSidType.AuthenticatedUserSid
        }
        .Select(x => new SecurityIdentifier(x, null).Translate(typeof(NTAccount)).Value)
        .ToArray();

        // permissions Domain Admins should have since SA folder create was changed
        var domainAdminsNtfsPermission = new FileSystemAccessPermission
            {          
                AccountName = "Domain Admins",
                FileSystemRights = FileSystemRights.ListDirectory |
                    FileSystemRights.CreateFiles |
                    FileSystemRights.AppendData |
                    FileSystemRights.ReadExtendedAttributes |
                    FileSystemRights.WriteExtendedAttributes |
                    FileSystemRights.ExecuteFile |
                    FileSystemRights.ReadAttributes |
                    FileSystemRights.WriteAttributes |
                    FileSystemRights.Delete |
                    FileSystemRights.ReadPermissions |
                    FileSystemRights.Synchronize,
            };

        // An NTFS entry is not excessive if it belongs to one of these accounts and its rights are
        // a subset of the listed rights; only the Domain Admins entry is also required to exist.
        var acceptedNtfsPermissions = new FileSystemAccessPermission[]
        {
            new FileSystemAccessPermission
            {
                // Account names here have no domain prefix; entries read from the folder are
                // compared after dropping everything up to the last backslash.
                AccountName = "Exchange Servers",
                FileSystemRights = FileSystemRights.ListDirectory |
                    FileSystemRights.CreateFiles |
                    FileSystemRights.AppendData |
                    FileSystemRights.ReadExtendedAttributes |
                    FileSystemRights.WriteExtendedAttributes |
                    FileSystemRights.ExecuteFile |
                    FileSystemRights.ReadAttributes |
                    FileSystemRights.WriteAttributes |
                    FileSystemRights.Delete |
                    FileSystemRights.ReadPermissions |
                    FileSystemRights.Synchronize,
            },
            domainAdminsNtfsPermission
        };

        // permissions Domain Admins should have since SA folder create was changed
        var domainAdminsSharePermission = new ShareAccessPermission
            {
                AccountName = "Domain Admins",
                AccessRight = ShareAccessRight.FullControl
            };

        // Share entries for these two accounts are tolerated; only Domain Admins with FullControl
        // is required.
        var acceptedSharePermissions = new ShareAccessPermission[]
        {
            new ShareAccessPermission
            {
                // Matched by HasFlag against FullControl, so any lesser share right for this
                // account is also accepted.
                AccountName = "Exchange Servers",
                AccessRight = ShareAccessRight.FullControl
            },
            domainAdminsSharePermission
        };

        // Both ACLs are read once here, and all four stages below compare against these snapshots,
        // not against the state after earlier revokes or grants.
        var sharedPermissions = ss.Service.GetSharedPermissions(ss.FileServer, folder.FullName);
        // Reads NTFS entries through the local path when no file server is set, otherwise through
        // the UNC path, and drops the built-in accounts resolved above by exact full name.
        var ntfsPermissions = ss.Service.GetNtfsPermissions(null, string.IsNullOrEmpty(ss.FileServer) ? folder.FullName : folder.UncPath).Where(x => !Array.Exists(excludeUsers, y => y == x.AccountName)).ToArray();

        // Computed before the provider excludes are applied, so the excludes list only hides
        // accounts, it never adds any.
        var excessiveSharedPermissions = GetExcessiveSharePermissions(sharedPermissions, acceptedSharePermissions).ToList();
        // Comma-separated setting, trimmed with empty entries dropped; a missing setting yields an
        // empty list.
        var excludes = ss.Service.Config.ProviderSettings["ExcludeUsers"]?.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim())
            .ToArray() ?? [];
        taskManager.Write($"Archive Storage Service {ss.Service.Config.ServerUrl} has Exclude Users: " + string.Join(",", excludes));
        // Excludes are compared with the full account name as returned by the service, including
        // any domain prefix, unlike the accepted-list match.
        excessiveSharedPermissions.RemoveAll(e => excludes.Any(x => x.EqualsCI(e.AccountName)));
        // Seeds the report text; each entry adds a new line naming the right and the account.
        var errors = excessiveSharedPermissions.Aggregate(string.Empty,
            (current, excessivePermission) =>
                $"{current}{Environment.NewLine}Excessive share '{excessivePermission.AccessRight}' permission(s) for the account '{excessivePermission.AccountName}'");
        // Revocation is by account name, so all share entries of each listed account are removed.
        // A failure is logged and noted in the text, and the later stages still run.
        if (!findErrorsOnly && excessiveSharedPermissions.Count > 0)
        {
            try
            {
                ss.Service.RevokeSharedPermissions(ss.FileServer, folder.FullName,
                    excessiveSharedPermissions.Select(x => x.AccountName).ToArray());
                errors += $"{Environment.NewLine}Excessive share permission(s) were successfully removed.";
            }
            catch (Exception ex)
            {
                taskManager.WriteError(ex);
                errors +=
                    $"{Environment.NewLine}Exception was thrown when removing the excessive share permission(s). See details in audit logs.";
            }
        }

        // Requires an exact right, unlike the excessive check. For example, Domain Admins holding
        // only Read on the share is accepted as not excessive but is still reported missing, and
        // is granted FullControl.
        var missedSharePermission = GetMissingSharePermissions(sharedPermissions, new[] { domainAdminsSharePermission }).ToList();
        missedSharePermission.RemoveAll(p => excludes.Any(x => x.EqualsCI(p.AccountName)));
        errors += missedSharePermission.Aggregate(string.Empty,
            (current, expectedPermission) =>
                $"{current}{Environment.NewLine}Missing share '{expectedPermission.AccessRight}' permission(s) for the account '{expectedPermission.AccountName}'");
        // Grants only the missing required entries; a failure is logged and noted without stopping
        // the NTFS stages.
        if (!findErrorsOnly && missedSharePermission.Count > 0)
        {
            try
            {
                ss.Service.GrantSharedPermissions(ss.FileServer, folder.FullName, missedSharePermission.ToArray());
                errors += $"{Environment.NewLine}Missing share permission(s) were successfully added.";
            }
            catch (Exception ex)
            {
                taskManager.WriteError(ex);
                errors +=
                    $"{Environment.NewLine}Exception was thrown when adding the missing share permission(s). See details in audit logs.";
            }
        }

        // Uses the same subset rule as the share check. For example, Domain Admins with
        // FullControl on NTFS exceeds the listed rights and is revoked, while Domain Admins
        // holding only ReadPermissions is kept.
        var excessivePermission = GetExcessiveNtfsPermissions(ntfsPermissions, acceptedNtfsPermissions).ToList();
        excessivePermission.RemoveAll(p => excludes.Any(x => x.EqualsCI(p.AccountName)));
        errors += excessivePermission.Aggregate(string.Empty,
            (current, excessivePermission) =>
                $"{current}{Environment.NewLine}Excessive ntfs '{excessivePermission.FileSystemRights}' permission(s) for the account '{excessivePermission.AccountName}'");
        if (!findErrorsOnly && excessivePermission.Count > 0)
        {
            try
            {
                // Always writes through the UNC path and revokes every NTFS entry of the listed
                // accounts by name.
                ss.Service.RevokeNtfsPermissions(null, folder.UncPath, excessivePermission.Select(x => x.AccountName).ToArray());
                errors += $"{Environment.NewLine}Excessive ntfs permission(s) were successfully removed.";
            }
            catch (Exception ex)
            {
                taskManager.WriteError(ex);
                errors +=
                    $"{Environment.NewLine}Exception was thrown when removing the excessive ntfs permission(s). See details in audit logs.";
            }
        }

        // Missing unless an entry for Domain Admins has exactly the listed rights; an entry with
        // fewer or more rights leaves it reported as missing.
        var missedPermission = GetMissingNtfsPermissions(ntfsPermissions, new[] { domainAdminsNtfsPermission }).ToList();
        missedPermission.RemoveAll(p => excludes.Any(x => x.EqualsCI(p.AccountName)));
        errors += missedPermission.Aggregate(string.Empty,
            (current, expectedPermission) =>
                $"{current}{Environment.NewLine}Missing ntfs '{expectedPermission.FileSystemRights}' permission(s) for the account '{expectedPermission.AccountName}'");
        if (!findErrorsOnly && missedPermission.Count > 0)
        {
            try
            {
                ss.Service.GrantNtfsPermissions(null, folder.UncPath, missedPermission.ToArray());
                errors += $"{Environment.NewLine}Missing ntfs permission(s) were successfully added.";
            }
            catch (Exception ex)
            {
                taskManager.WriteError(ex);
                errors +=
                    $"{Environment.NewLine}Exception was thrown when adding the missing ntfs permission(s). See details in audit logs.";
            }
        }

        // An empty string means nothing was found, which makes DoWorkAsync skip this folder in the
        // report.
        return errors;
    }

    /// <summary>
    /// An entry counts as accepted when an accepted item has the same account name, after stripping
    /// the domain prefix, and its rights include all of the entry's rights. For example,
    /// "DOM\Exchange Servers" with ReadAttributes is accepted.
    /// </summary>
    private static FileSystemAccessPermission[] GetExcessiveNtfsPermissions(FileSystemAccessPermission[] permissions,
        IEnumerable<FileSystemAccessPermission> acceptedNtfsPermissions) =>
        permissions.Where(x => !acceptedNtfsPermissions.Any(y =>
                y.AccountName == x.AccountName.Split('\\')[^1] &&
                y.FileSystemRights.HasFlag(x.FileSystemRights)))
            .ToArray();

    /// <summary>
    /// Returns each required permission that no folder entry matches on stripped account name and
    /// exactly equal rights.
    /// </summary>
    private static FileSystemAccessPermission[] GetMissingNtfsPermissions(FileSystemAccessPermission[] permissions,
        IEnumerable<FileSystemAccessPermission> requiredNtfsPermissions)
    {
        return requiredNtfsPermissions.Where(x => !Array.Exists(permissions,
            y => y.AccountName.Split('\\')[^1] == x.AccountName && y.FileSystemRights == x.FileSystemRights)).ToArray();
    }

    /// <summary>
    /// Same subset test as the NTFS version, applied to share access rights.
    /// </summary>
    private static ShareAccessPermission[] GetExcessiveSharePermissions(ShareAccessPermission[] permissions,
        IEnumerable<ShareAccessPermission> acceptedSharePermissions)
    {
        return permissions.Where(x => !acceptedSharePermissions.Any(y =>
                y.AccountName == x.AccountName.Split('\\')[^1] &&
                y.AccessRight.HasFlag(x.AccessRight)))
            .ToArray();
    }

    /// <summary>
    /// Returns each required share permission with no entry of the same stripped account name and
    /// exactly the same access right.
    /// </summary>
    private static ShareAccessPermission[] GetMissingSharePermissions(ShareAccessPermission[] permissions,
        IEnumerable<ShareAccessPermission> requiredSharePermissions) =>
        requiredSharePermissions
            .Where(x => !Array.Exists(permissions,
                y => y.AccountName.Split('\\')[^1] == x.AccountName && y.AccessRight == x.AccessRight)).ToArray();

    /// <summary>
    /// Audits a non-archive folder by comparing its WebDAV rules with its NTFS entries. It returns
    /// the findings text and, unless findErrorsOnly is set, rewrites the rules and asks the
    /// controller to fix the folder's permissions.
    /// </summary>
    private string CheckFolder(CachedSsService ss, Organization org, bool findErrorsOnly, SystemFile folder)
    {
        var folderBody = "";

        taskManager.WriteParameter("Folder", folder.Name);
        taskManager.WriteParameter("UncPath", folder.UncPath);

        var permissions = enterpriseStorageController.Value.GetAllWebDavRules(org.Id, folder.Name);

        // webdav rule has a issue if:
        // 1. account in addressbook not exists OR
        // 2. user enabled = false
        // let's check these issues first
        foreach (var perm in permissions)
        {
            // A rule linked to a real user or group account, meaning any id other than -1, is
            // considered valid and skipped.
            if (perm.UserAccointId.HasValue && perm.UserAccointId.Value != -1) { continue; }
            if (perm.GroupAccountId.HasValue && perm.GroupAccountId.Value != -1) { continue; }

            // Rules reaching this point have neither a user nor a group id; those flagged as
            // deleted get an extra note in the text.
            var del = perm.IsAccountDeleted ? " - account deleted" : "";
            folderBody += $"WebDAV Permission is wrong: {perm.Account}{del}.\r\n";
            taskManager.WriteWarning("WebDAV Permission account " + perm.Account + " is not exists " + del);

            // The "*" rule also has no account id, so it is always reported and gets a hint that
            // it may be intended.
            if (perm.Account == "*")
            {
                folderBody += $"Skip it if you really allow access to all.\r\n";
                taskManager.Write("Skip it if you really allow access to all.");
            }
        }

        // Only adds a note; this check does not feed the comparison below.
        if (ss.Service.IsNtfsPermissionsHasIssues(folder.UncPath))
        {
            folderBody += $"Folder has also wrong NTFS permission, please check\r\n";
            taskManager.WriteWarning($"Folder {folder.FullName} ({folder.UncPath}) has also wrong NTFS permission, probably deleted user record");
        }

        var folderNTFSPermissions = ss.Service.GetListOfFolderNtfsPermissions(folder.UncPath);

        // Working copies: NTFS entries and rules are removed from these as they are matched,
        // leaving only the unmatched ones on each side.
        var folderUsers = new List<UserPermission>(folderNTFSPermissions);
        var folderRules = new List<ESPermission>(permissions);

        var excludes = ss.Service.Config.ProviderSettings["ExcludeUsers"]?.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim())
            .ToArray() ?? [];
        taskManager.Write($"Storage Service {ss.Service.Config.ServerUrl} has Exclude Users: " + string.Join(",", excludes));
        // An NTFS entry counts as matched when its display name contains a rule's principal name,
        // or its account name when the principal name is null, or contains any exclude entry;
        // matching is by substring.
        folderUsers.RemoveAll(e =>
        {
            return permissions.Any(p => e.DisplayName.ContainsCI(p.UserPrincipalName ?? p.Account)) || excludes.Any(x => e.DisplayName.ContainsCI(x));
        });
        // A rule counts as matched when some NTFS entry, converted to an account permission, has
        // the same principal name or, failing that, the same account name, and the same access
        // string; excluded rules are also dropped inside this test.
        folderRules.RemoveAll(e =>
        {
            return
                GetUsersESPermissionsByUsersPermissions(org.Id, folderNTFSPermissions.ToList()).Any(
                    p =>
                    {
                        if (excludes.Any(x => x.EqualsCI(e.UserPrincipalName ?? e.Account)))
                            return true;

                        return e.UserPrincipalName !=  null && p.UserPrincipalName != null
                                                           ? e.UserPrincipalName.EqualsCI(p.UserPrincipalName)
                                                               && e.Access == p.Access
                                                           : e.Account.EqualsCI(p.Account)
                                                               && e.Access == p.Access;
                    });
        });

        // Nothing unmatched on either side; any warnings gathered above are still returned.
        if (folderUsers.Count == 0 && folderRules.Count == 0)
            return folderBody;

        if (folderUsers.Count > 0)
        {
            folderBody += "NTFS permissions which aren't reflected in WebDAV Rules:\r\n";
            folderUsers.ToList().ForEach(
                x => { folderBody += $"{x.DisplayName}\r\n"; });
        }
        if (folderRules.Count > 0)
        {
            folderBody += "WebDAV Rules which aren't reflected in NTFS permissions:\r\n";
            folderRules.ToList().ForEach(
                x => { folderBody += $"{x.Account} ({x.UserPrincipalName}, {x.Access})\r\n"; });
        }

        // In report-only mode the mismatch lists are returned without changing anything.
        if (findErrorsOnly)
            return folderBody;

        // The new rule set keeps every existing rule, including those without NTFS entries, and
        // adds rules built from NTFS entries with no matching rule.
        var usersFromNtfs = new List<ESPermission>(permissions.ToList());
        // add NTFS users (transformed UserPermission => ESPermission) that aren't reflected in WebDAV rules
        usersFromNtfs.AddRange(GetUsersESPermissionsByUsersPermissions(org.Id,
            folderUsers));

        // The rules are saved before the fix call below so that the fix works from the updated set
        // for this folder.
        enterpriseStorageController.Value.SetESFolderPermissionSettings(org.Id, folder.Name,
            new EsPermissionsWithHash
            {
                Permissions = usersFromNtfs.ToArray()
            });

        enterpriseStorageController.Value.FixFolderPermissions(org.Id, folder.Name);

        folderBody += $"{folder.FullName} folder were successfully fixed.\r\n";

        taskManager.Write("Fixed successfully");
        return folderBody;
    }

    /// <summary>
    /// Converts NTFS entries into WebDAV permissions by looking up each account in the
    /// organization. Unknown accounts and organization units are skipped, write access becomes
    /// "Read-Write", anything else "Read-Only", and security groups are flagged as groups.
    /// </summary>
    private List<ESPermission> GetUsersESPermissionsByUsersPermissions(int itemId, List<UserPermission> users)
    {
        var perms = new List<ESPermission>();
        foreach (var user in users)
        {
            var acc = organizationController.Value.GetAccountByAccountName(itemId, user.AccountName);
            if (acc == null || acc.AccountType == ExchangeAccountType.OrganizationUnit) continue;
            var perm = new ESPermission
            {
                Access = user.Write ? "Read-Write" : "Read-Only",
                Account = acc.AccountName,
                DisplayName = acc.DisplayName,
                IsAccountDeleted = false,
                UserAccointId = acc.AccountId,
                UserPrincipalName = acc.UserPrincipalName,
                IsGroup = acc.AccountType == ExchangeAccountType.SecurityGroup
            };
            perms.Add(perm);
        }
        return perms;
    }

    #region Private Help Methods

    /// <summary>
    /// Mails the run log to the given address using the "RepairCloudFoldersLetter" template, with
    /// the package owner as the sending user.
    /// </summary>
    private void SendMessage(UserInfo user, string email, string result)
    {
        taskManager.Write("SendMessage");
        // Sets HTML mail on the caller's user object, which suits the <br/> line breaks added
        // below.
        user.HtmlMail = true;

        // Each "\n" becomes "<br/>", so a "\r\n" pair in the log becomes "\r<br/>".
        var letterModel = new RepairCloudFoldersLetter
        {
            Result = result.Replace("\n", "<br/>")
        };
        var hashTable = letterModel.GetTemplateHashtable(userController.Value, organizationController.Value);

        taskManager.WriteParameter("from", user.Email);
        taskManager.WriteParameter("email", email);
        taskManager.WriteParameter("body", result);

        var res = mailHelper.Value.SendMessageBasedOnTemplate(user, "RepairCloudFoldersLetter", email, hashTable);
        // A zero result is treated as success; any other value is logged as an error code, and the
        // task continues either way.
        if (res == 0)
            taskManager.Write("SendMessage OK");
        else
            taskManager.WriteError("SendMessage error ", "error code", res.ToString());

        taskManager.WriteParameter("res", res);

        taskManager.Write("End SendMessage");
    }
    #endregion
}

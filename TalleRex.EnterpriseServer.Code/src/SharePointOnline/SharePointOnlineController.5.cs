/*
 * Reads an organization's Microsoft 365 accounts from the enterprise database and matches them
 * against OneDrive shortcut lists and their SharePoint permissions. One query returns the
 * candidate users for shortcuts. Another resolves the users tied to one stored shortcut, either
 * from stored data or from the members of the Microsoft 365 group named by the last segment of the
 * shortcut URL. The update method refreshes the stored users of one shortcut list, or of every
 * stored list; in the second case it groups the lists by site and calls itself once per list, on
 * up to three concurrent tasks. A ConcurrentDictionary keyed by site URL, passed in by the caller,
 * keeps two lists of the same site from updating at once, and sync status is written to the data
 * provider at each stage. At the end the collected log records are turned into readable task-log
 * lines, followed by an error and warning count.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.Base.SharePointOnlineServices;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.SharePointOnline
{
    public partial class SharePointOnlineController : ISharePointOnlineController
    {
        /// <summary>
        /// Returns the O365-flagged accounts of the organization with type Room, SharedMailbox,
        /// User or Shared. Unlike the two queries below, it leaves out Equipment and Security and
        /// does not fill AccountName or PrimaryEmailAddress. The projection runs inside the query,
        /// and ToArray materialises it before the context is disposed.
        /// </summary>
        public ExchangeAccount[] GetSharepointOnlineOneDriveShortcutUsers(int orgItemId)
        {
            using (var ctx = EnterpriseServerContext.Create())
            {
                return ctx.ExchangeAccountsDecrypted.Where(a => a.ItemID == orgItemId && (a.AccountType == (int)ExchangeAccountType.Room
                                                                                    || a.AccountType == (int)ExchangeAccountType.SharedMailbox
                                                                                    || a.AccountType == (int)ExchangeAccountType.User
                                                                                    || a.AccountType == (int)ExchangeAccountType.Shared)
                                                                 && a.IsO365Account)
                                  .Select(a => new ExchangeAccount
                                  {
                                      AccountId = a.AccountID,
                                      AccountType = (ExchangeAccountType)a.AccountType,
                                      DisplayName = a.DisplayName,
                                      UserPrincipalName = a.UserPrincipalName,
                                      AzureObjectId = a.AzureObjectId,
                                      IsO365Account = a.IsO365Account
                                  })
                                  .ToArray();
            }
        }

        public ExchangeAccount[] GetSharepointOnlineOneDriveShortcutUsersConnectedToShortcut(int orgItemId, string siteUrl, Guid id)
        {
            // A missing stored shortcut yields null rather than an empty array, so callers must
            // test for null.
            var shoutcut = DataProvider.GetSharepointOnlineOneDriveShortcut(orgItemId, siteUrl, id);
            if (shoutcut == null)
                return null;

            var mos = new MicrosoftOnlineServicesProxy(ServerSettings.MicrosoftOnlineServicesSettings);
            // The proxy and the organization's Microsoft 365 settings are used only by the
            // group-member lookup at the end.
            var settings = OrganizationController.GetO365OrganizationSettings(shoutcut.OrgId, true);
            // The match is exact and case-sensitive. Only "READ", "WRITE" or "OWNER" turn on
            // includeAllMembers; any other value, including the same words in lower case, limits
            // the result to non-security members that are known locally.
            var includeAllMembers = shoutcut.Permission == "READ" || shoutcut.Permission == "WRITE" || shoutcut.Permission == "OWNER";
            var accounts = null as ExchangeAccount[];
            using (var ctx = EnterpriseServerContext.Create())
            {
                // This wider account set adds the Equipment and Security types plus AccountName
                // and PrimaryEmailAddress, and serves as the local reference list for filtering
                // group members below.
                accounts = ctx.ExchangeAccountsDecrypted.Where(a => a.ItemID == orgItemId && (a.AccountType == (int)ExchangeAccountType.Room
                                                                                    || a.AccountType == (int)ExchangeAccountType.SharedMailbox
                                                                                    || a.AccountType == (int)ExchangeAccountType.User
                                                                                    || a.AccountType == (int)ExchangeAccountType.Equipment
                                                                                    || a.AccountType == (int)ExchangeAccountType.Security
                                                                                    || a.AccountType == (int)ExchangeAccountType.Shared)
                                                                 && a.IsO365Account)
                                  .Select(a => new ExchangeAccount
                                  {
                                      AccountId = a.AccountID,
                                      AccountName = a.AccountName,
                                      AccountType = (ExchangeAccountType)a.AccountType,
                                      DisplayName = a.DisplayName,
                                      UserPrincipalName = a.UserPrincipalName,
                                      AzureObjectId = a.AzureObjectId,
                                      IsO365Account = a.IsO365Account,
                                      PrimaryEmailAddress = a.PrimaryEmailAddress
                                  })
                                  .ToArray();
            }

            var result = new List<ExchangeAccount>();

            // Takes the text after the last slash and compares it ignoring case, so a URL ending
            // in "Site/OneDrive.aspx" takes this branch. A URL with no slash is compared whole,
            // because LastIndexOf returns -1 and the substring then starts at 0.
            if (shoutcut.Url.Substring(shoutcut.Url.LastIndexOf("/") + 1).ToLower() == "onedrive.aspx")
            {
                // The shortcut's creator is looked up by account name among the stored shortcut
                // users and, if found, is copied into the result first.
                var acc = DataProvider.GetSharepointOnlineOneDriveShortcutUsersByName(orgItemId, siteUrl, shoutcut.CreatedByAccountName);
                if (acc != null)
                {
                    result.Add(new ExchangeAccount()
                    {
                        AccountId = acc.Id,
                        AccountName = acc.AccountName,
                        AccountType = (ExchangeAccountType)acc.AccountType,
                        DisplayName = acc.DisplayName,
                        UserPrincipalName = acc.UserPrincipalName,
                        AzureObjectId = acc.AzureObjectId,
                        PrimaryEmailAddress = acc.PrimaryEmailAddress,
                        IsO365Account = acc.IsO365Account
                    }
                        );
                }

                if (shoutcut.Url.ToLower() == "online/Documents/forms/AllItems.aspx".ToLower())
                {
                    result.AddRange(accounts);
                    return result.ToArray();
                }
            }

            // The last URL segment is passed as the group identifier. Because && binds tighter
            // than ||, a member is kept when includeAllMembers is true, or else when it is not a
            // Security account and its UPN matches one of the local accounts, ignoring case. For
            // example, with Permission "READ" a security member is returned; with "NONE" it is
            // dropped.
            result = mos.GetO365GroupMembers(settings, shoutcut.Url.Substring(shoutcut.Url.LastIndexOf("/") + 1)).Where(x => includeAllMembers || x.AccountType != ExchangeAccountType.Security && accounts.Any(acc => acc.UserPrincipalName.EqualsCI(x.UserPrincipalName))).ToList();
            return result.ToArray();
        }

        /// <summary>
        /// Refreshes the stored users of one shortcut list when listId is given, or of every stored
        /// list matching siteUrl and title otherwise, and returns an ExternalLog with the collected
        /// records. All concurrent callers must pass the same lockedOneDrives dictionary for the
        /// per-site lock to hold.
        /// </summary>
        public ExternalLog UpdateSharepointOnlineOneDriveShortcuts(int orgItemId, string siteUrl, Guid? listId, string title, bool forceRead, bool findErrorsOnly, bool noSync, ConcurrentDictionary<string, string> lockedOneDrives)
        {
            // The task scope wraps the whole run so every Write below goes to the same task log,
            // with persistent log mode turned off.
            using (new TaskScope(_taskManager))
            {
                _taskManager.IsPersistentLogMode = false;

                // Before any work, the matching shortcuts are marked PendingSynchronization at
                // stage 0, with Guid.Empty standing in for a missing listId. A findErrorsOnly run
                // leaves the stored status untouched at this point.
                if (!findErrorsOnly)
                    DataProvider.MarkOneDriveShortcutsSyncStatus(orgItemId, siteUrl, listId ?? Guid.Empty, title, 0, "PendingSynchronization", "", false);

                var org = OrganizationController.GetOrganization(orgItemId);
                var logId = Guid.Empty;
                // LogId stays Guid.Empty. SubfolderDate is the current UTC tick count as a decimal
                // string, and SubfolderName is null when the organization is not found.
                var result = new ExternalLog()
                {
                    LogId = logId,
                    ItemId = orgItemId,
                    IsStop = false,
                    CurrentState = State.Started,
                    Records = new List<ExternalLogRecord>(),
                    SubfolderName = org?.HomeFolder,
                    SubfolderDate = Convert.ToString(DateTime.UtcNow.Ticks)
                };
                var recordCount = 0;
                var recordSuccessCount = 0;

                var accounts = null as ExchangeAccount[];
                using (var ctx = EnterpriseServerContext.Create())
                {
                    // Same account set as in the connected-users query. It is loaded once per call
                    // and used by the local function below.
                    accounts = ctx.ExchangeAccountsDecrypted.Where(a => a.ItemID == orgItemId && (a.AccountType == (int)ExchangeAccountType.Room
                                                                                       || a.AccountType == (int)ExchangeAccountType.SharedMailbox
                                                                                       || a.AccountType == (int)ExchangeAccountType.User
                                                                                       || a.AccountType == (int)ExchangeAccountType.Equipment
                                                                                       || a.AccountType == (int)ExchangeAccountType.Security
                                                                                       || a.AccountType == (int)ExchangeAccountType.Shared)
                                                                    && a.IsO365Account)
                                     .Select(a => new ExchangeAccount
                                     {
                                         AccountId = a.AccountID,
                                         AccountName = a.AccountName,
                                         AccountType = (ExchangeAccountType)a.AccountType,
                                         DisplayName = a.DisplayName,
                                         UserPrincipalName = a.UserPrincipalName,
                                         AzureObjectId = a.AzureObjectId,
                                         IsO365Account = a.IsO365Account,
                                         PrimaryEmailAddress = a.PrimaryEmailAddress
                                     })
                                     .ToArray();
                }
                // Local function that does the per-list work and captures accounts, result and the
                // counters of this call. In the all-lists case each nested call of the outer
                // method gets its own copies, so these locals are not shared between the parallel
                // tasks.
                void UpdateSharepointOnlineOneDriveShortcut(string siteUrl, Guid listId, string title)
                {
                    try
                    {
                        _taskManager.Write($"[{siteUrl}] started update {title}");
                        recordCount += 1;
                        string lockedUrl;
                        // Waits, polling every 5 seconds, while a different title holds this site
                        // URL. An entry held under the same title does not block this loop.
                        while (lockedOneDrives.Any(x => x.Key == siteUrl && x.Value != title))
                        {
                            lockedUrl = lockedOneDrives.FirstOrDefault(x => x.Key == siteUrl).Value;
                            _taskManager.Write($"[{siteUrl}] waiting start for {title}... siteUrl is locked by {lockedUrl}");
                            Thread.Sleep(5000);
                        }
                        // TryAdd fails while any entry for the site exists, including one held by
                        // another thread with the same title. It therefore retries every 500 ms
                        // until the key is free, which also covers the gap between the check above
                        // and the insert.
                        while (lockedOneDrives.TryAdd(siteUrl, title) == false)
                        {
                            Thread.Sleep(500);
                        }

                        // Stage 1 is recorded only once the site lock is held.
                        DataProvider.MarkOneDriveShortcutsSyncStatus(orgItemId, siteUrl, listId, title, 1, "", null, false);

                        _taskManager.Write("OverridePermissionSettings");
                        _taskManager.Write("Read");
                        // Permissions are read recursively for the list. A null result ends the
                        // work for this list without marking success, but the finally block still
                        // frees the site lock.
                        var perms = GetListUserPermissionsRecursive(orgItemId, siteUrl, listId, true, false, false);
                        _taskManager.Write("Read");
                        var shoutcut = DataProvider.GetSharepointOnlineOneDriveShortcutByListId(orgItemId, siteUrl, listId);

                        if (perms == null)
                            return;

                        // Only permission entries with an Id count as members. Their UPNs are
                        // lowercased so the match below ignores case.
                        var members = perms.Where(x => x.Id != null).Select(x => x.UserPrincipalName.ToLower()).ToArray();

                        var users = (SharepointOnlineOneDriveShortcutUsersEntity[])null;

                        // The stored users are replaced with the local O365 accounts whose
                        // lowercased UPN is among the members; users is assigned the same array
                        // that is passed.
                        DataProvider.UpdateSharepointOnlineOneDriveShortcutUsers(listId,
                              users = accounts?.Where(a => a.IsO365Account)
                                  .Select(a => new SharepointOnlineOneDriveShortcutUsersEntity()
                                  {
                                      AccountName = a.AccountName,
                                      AccountType = (int)a.AccountType,
                                      DisplayName = a.DisplayName,
                                      UserPrincipalName = a.UserPrincipalName,
                                      AzureObjectId = a.AzureObjectId,
                                      IsO365Account = a.IsO365Account,
                                  })
                                  .Where(a => members.Contains(a.UserPrincipalName.ToLower()))
                                  .ToArray());

                        recordSuccessCount += 1;

                        // Stage 2 marks success. The status stays PendingSynchronization when
                        // noSync or findErrorsOnly is set, and becomes Synchronized otherwise.
                        DataProvider.MarkOneDriveShortcutsSyncStatus(orgItemId, siteUrl, listId, title, 2, noSync || findErrorsOnly ? "PendingSynchronization" : "Synchronized", "", true);

                        // Permissions are read again after the update. Overrides are written after
                        // the computed users, so for a matching permission the array stored by the
                        // last matching override is what remains.
                        perms = GetListUserPermissionsRecursive(itemId: orgItemId, siteUrl: siteUrl, listId: listId, recursive: true, noExecute: false, preCheck: false);
                        if (perms != null)
                        {
                            foreach (var perm in perms)
                            {
                                foreach (var override1 in org.SharepointOnlineOneDriveShortcutOverrides)
                                {
                                    if (!string.IsNullOrWhiteSpace(override1.UserPrincipalName) && !perm.UserPrincipalName.EqualsCI(override1.UserPrincipalName))
                                        continue;
                                    // The override value is JSON that is deserialised as stored. An override
                                    // with a blank principal name applies to every permission
                                    // entry, so it is written once per permission.
                                    DataProvider.UpdateSharepointOnlineOneDriveShortcutUsers(listId, (SharepointOnlineOneDriveShortcutUsersEntity[])JsonConvert.DeserializeObject(override1.OverrideValue, typeof(SharepointOnlineOneDriveShortcutUsersEntity[])));
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception in the steps above is added to the result log and stored
                        // as stage 3 with status Error and the exception message. In the all-lists
                        // case, one failing list therefore does not stop the others.
                        result.AddError("UpdateSharepointOnlineOneDriveShortcut", ex);
                        DataProvider.MarkOneDriveShortcutsSyncStatus(orgItemId, siteUrl, listId, title, 3, "Error", ex.Message, false);
                    }
                    finally
                    {
                        try
                        {
                            // The site entry is removed whatever title holds it. A failure here is
                            // logged rather than thrown, so the finished line is still written.
                            var lockedUrl1 = lockedOneDrives.FirstOrDefault(x => x.Key == siteUrl).Value;
                            lockedOneDrives.TryRemove(siteUrl, out lockedUrl1);
                        }
                        catch (Exception ex)
                        {
                            _taskManager.Write("Exception on unlock siteUrl");
                            _taskManager.WriteError(ex);
                        }
                        _taskManager.Write($"[{siteUrl}] finished update {title}");
                    }
                }

                // With a listId, only that list is updated, directly on this thread.
                if (listId != null)
                {
                    UpdateSharepointOnlineOneDriveShortcut(siteUrl, listId.Value, title);
                }
                else
                {
                    // Lists are grouped by site URL, so the lists of one site run one after
                    // another inside a single task while different sites run in parallel.
                    var shortcuts = DataProvider.GetSharepointOnlineOneDriveShortcutsList(orgItemId, siteUrl, title);
                    // The semaphore caps the work at three site tasks: Wait blocks the loop before
                    // a fourth task is started, and each task releases its slot in finally even
                    // when a nested call throws.
                    var semaphore = new SemaphoreSlim(3, 3);
                    var tasks = new List<Task>();
                    foreach (var site in shortcuts.GroupBy(x => x.SiteUrl, x => new { x.ListName, x.ListId, x.Permission }))
                    {
                        semaphore.Wait();

                        tasks.Add(Task.Run(() =>
                        {
                            try
                            {
                                foreach (var list in site)
                                {
                                    _taskManager.Write($"[{site.Key}] {list.ListName} ({list.ListId}) starting UpdateSharepointOnlineOneDriveShortcuts");
                                    // Each list goes through this same method with its listId set,
                                    // so it takes the single-list branch with its own task scope
                                    // and log; forceRead is passed as true.
                                    var log = UpdateSharepointOnlineOneDriveShortcuts(orgItemId, site.Key, list.ListId, list.ListName, true, findErrorsOnly, noSync, lockedOneDrives);
                                    // Several tasks append to the shared result at the same time,
                                    // so the merge is done under a lock on result.
                                    lock (result)
                                    {
                                        result.Records.AddRange(log.Records);
                                    }
                                }
                            }
                            finally
                            {
                                _taskManager.Write($"[{site.Key}] release semaphore");
                                semaphore.Release();
                            }
                        }));
                    }
                    // Returns only after every site task has finished. A task that threw surfaces
                    // here as an AggregateException from WaitAll.
                    Task.WaitAll(tasks.ToArray());
                }

                _taskManager.Write("Logging");


                int errorsCount = 0;
                int warningCount = 0;
                // logSeverity and recordMessage track the highest severity seen so far, by enum
                // order, and that record's ErrorMessage. The writes inside the loop use this
                // running value, not the current record's own severity.
                LogSeverity logSeverity = LogSeverity.Info;
                var recordMessage = "";
                // For every record, each attached exception is written as readable lines, and the
                // steps below choose the form according to which fields are filled.
                result.Records.ForEach(r =>
                {
                    if (r.Severity == LogSeverity.Error)
                        errorsCount += 1;
                    if (r.Severity == LogSeverity.Warning)
                        warningCount += 1;
                    if (r.Severity > logSeverity)
                    {
                        logSeverity = r.Severity;
                        recordMessage = r.ErrorMessage;
                    }
                    foreach (var exc in r.AdditinalExceptions)
                    {
                        if (!string.IsNullOrWhiteSpace(exc.ExceptionMessage))
                            _taskManager.Write(exc.ExceptionMessage);

                        if (!string.IsNullOrWhiteSpace(exc.ExceptionCallSite))
                            _taskManager.Write(exc.ExceptionCallSite);

                        // Provider skipping exceptions whose Base64 payload decodes to text are
                        // reduced to one short line. They then skip the other outputs for that
                        // exception, including the final write below.
                        if (string.Compare(exc.ExceptionKind, "ProviderSkippingException", true) == 0
                            && exc.ExceptionBase64.TryBase64ToString(out var exceptionText)
                        )
                        {
                            var skip1 = "2025-07-25T01:00:22.8100000Z: Begin processing request [Id=7af111fe-929c-4e53-be28-71a521bf8beb, Type=GetRole]";

                            // command1 reads the cmdlet name from a comma-separated request
                            // header, command1Target reads the target from a semicolon-separated
                            // one, and command2 reads the message after an Exchange exception type
                            // name.
                            var command1 = new Regex("Begin processing request \\[Id=[^,]*, Type=(?<type>[^];]*)");
                            var command1Target = new Regex("Begin processing request \\[Id=[^;]*; Type=[^;]*; Target=(?<target>[^];]*)");
                            var command2 = new Regex("Microsoft.Exchange.[\\w.]*Exception: (?<text>.*)");

                            // Fallback pattern that matches either an Exchange exception message
                            // or the text after a 16-character prefix of digits, dots and colons
                            // followed by a colon.
                            var skip = new Regex("(Microsoft.Exchange.[\\w.]*Exception: (?<text>.*)|(?<time>[\\d.:]{16}.*):\\s*(?<text>.*))");
                            var skipTexts = new[] {
                                    "Retry:",
                                    "Creating connection with info:",
                                    "Failing, elapsed processing time:",
                                    "debugCmdletInfo:"
                                };
                            // Maps internal cmdlet and list names to the labels shown in the log.
                            // The rows are applied in order, with plain string replacement.
                            var replaces = new string[,] {
                                    { "NA_TasksList", "List/Library" },
                                    { "Set-CWEXOTaskList", "Sync List/Library" },
                                    { "New-CWEXOTaskList", "Create List/Library" },
                                    { "Remove-CWEXOTaskList", "Remove List/Library" },
                                    { "Set-CWEXOFileShare", "Sync File Share" },
                                    { "New-CWEXOFileShare", "Create File Share" },
                                    { "Remove-CWEXOFileShare", "Remove File Share" },
                                    { "New-CWEXOSharedMailbox", "Create Mailbox" },
                                    { "Remove-CWEXOSharedMailbox", "Remove Mailbox" },
                                    { "Set-CWEXOMailboxStatistics", "Update MailboxStatistics" },
                                };


                            var error = exceptionText;

                            // Worked example: text holding "Begin processing request [Id=abc,
                            // Type=Set-CWEXOTaskList]" and later
                            // "Microsoft.Exchange.Data.FooException: boom" gives type
                            // "Set-CWEXOTaskList" and no target, since the text has no semicolons.
                            // After the replacements this becomes "Sync List/Library()", and
                            // finally "Sync List/Library(): boom".
                            var commandMatch = command1.Match(exceptionText);
                            if (commandMatch.Success)
                            {
                                var commandType = commandMatch.Groups["type"].Value;
                                var target = "";
                                var targetMatch = command1Target.Match(exceptionText);
                                if (targetMatch.Success)
                                {
                                    target = targetMatch.Groups["target"].Value;
                                }

                                for (int r1 = 0; r1 < replaces.GetLength(0); r1++)
                                {
                                    commandType = commandType.Replace(replaces[r1, 0], replaces[r1, 1]);
                                    target = target.Replace(replaces[r1, 0], replaces[r1, 1]);
                                }

                                error = $"{commandType}({target})";

                                var command2Match = command2.Match(exceptionText);
                                if (command2Match.Success)
                                    error += ": " + command2Match.Groups["text"].Value;
                            }
                            else
                            {
                                var skipMatch = skip.Match(exceptionText);
                                if (skipMatch.Success)
                                {
                                    error = skipMatch.Groups["text"].Value;
                                }
                            }


                            // The table is applied again to the whole line, so names in fallback
                            // or exception text are also relabelled. The fixed request line held
                            // in skip1 is then removed if it is still present.
                            for (int r1 = 0; r1 < replaces.GetLength(0); r1++)
                            {
                                error = error.Replace(replaces[r1, 0], replaces[r1, 1]);
                            }
                            error = error.Replace(skip1, "");

                            _taskManager.Write(error);
                            continue;
                        }

                        {
                            // Other exceptions with a kind or a payload: the payload is decoded as
                            // UTF-8, a leading Source: line and then a leading Target: line are
                            // dropped, and the rest is written after the kind.
                            if (!string.IsNullOrWhiteSpace(exc.ExceptionKind)
                                || !string.IsNullOrWhiteSpace(exc.ExceptionBase64))
                            {
                                // An empty or whitespace payload becomes an empty byte array, so
                                // only the kind is written.
                                var bytes = string.IsNullOrWhiteSpace(exc.ExceptionBase64)
                                    ? new byte[0] : Convert.FromBase64String(exc.ExceptionBase64);
                                var maxLength = 0;

                                var fullText = Encoding.UTF8.GetString(bytes);
                                if (fullText.StartsWith("Source:"))
                                    fullText = fullText.Substring(fullText.IndexOf("\n") + 1);

                                if (fullText.StartsWith("Target:"))
                                    fullText = fullText.Substring(fullText.IndexOf("\n") + 1);

                                // With maxLength at 0, text longer than five characters becomes
                                // just "...", and text of five characters or fewer is written as
                                // it is.
                                if (fullText.Length > maxLength + 5)
                                {
                                    fullText = fullText.Substring(0, maxLength) + "...";
                                }

                                _taskManager.Write(exc.ExceptionKind + " " + fullText);
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(exc.ExceptionType)
                            || !string.IsNullOrWhiteSpace(exc.ExceptionMessage)
                        )
                        {
                            // A multi-line message is written as the type with the first line,
                            // then the lines from the fourth up to but not including the last. It
                            // stops with a separator at the first line mentioning the provider
                            // result check or the library manager; for six lines, the fourth and
                            // fifth are written. A single-line or missing message is written as
                            // one line.
                            var items = (exc.ExceptionMessage ?? "").Split('\n');
                            if (items.Length > 1)
                            {
                                var sb1 = new StringBuilder();
                                sb1.AppendLine($"{exc.ExceptionType}: {items.First()}");

                                foreach (var item in items.Skip(3).Reverse().Skip(1).Reverse())
                                {
                                    if (item.Contains("PowerShellProviderOperationManager.CheckResults") || item.Contains(nameof(LibraryManager)))
                                    {
                                        sb1.AppendLine("================");
                                        break;
                                    }
                                    sb1.AppendLine(item);
                                }
                                _taskManager.Write(sb1.ToString());
                                _taskManager.Write("");
                            }
                            else
                            {
                                _taskManager.Write($"{exc.ExceptionType}: {items.First()}");
                            }
                        }

                        if (!string.IsNullOrEmpty(exc.SourceMessageMediaType)
                            && !string.IsNullOrEmpty(exc.SourceMessageBase64))
                        {
                            // The decoded source message is cut to the part after "Message:" and
                            // before "Return value:", and leading bracketed tags are stripped. For
                            // " Message: [a] [b] boom Return value: 1" the result is "boom",
                            // written at the running severity with a "Set-" key built from the
                            // record's ExecutionId. Text without the marker is written raw only
                            // when it is under 1000 characters and contains no "<html".
                            var fullText = exc.SourceMessageBase64ToString();
                            var parts = fullText.Split("Message:", StringSplitOptions.RemoveEmptyEntries);
                            if (parts.Length > 1)
                            {
                                var error = parts[1].Split("Return value:").First().Trim();
                                while (error.StartsWith("[") && error.IndexOf("]") > 0)
                                {
                                    error = error.Substring(error.IndexOf("]") + 1).Trim();
                                }
                                if (error.Length > 0)
                                    _taskManager.Write(error, logSeverity, "Set-" + r.ExecutionId);
                            }
                            else if (fullText.Length < 1000 && !fullText.Contains("<html"))
                                _taskManager.Write(fullText);

                        }

                        // Every exception not handled by the skipping branch ends with its message
                        // written at the running severity, or with the decoded Base64 payload when
                        // the message is null.
                        _taskManager.Write(
                            exc.ExceptionMessage ?? exc.ExceptionBase64ToString(), logSeverity
                        );
                    }
                });

                // A summary line follows only when there is at least one error or warning. For
                // organizations in the data provider's test set it also carries recordMessage, the
                // message of the highest-severity record.
                if (errorsCount > 0 || warningCount > 0)
                {
                    if (DataProvider.ZenrotiaTestOrgSet.Contains(orgItemId))
                    {
                        _taskManager.Write($"There are {errorsCount} errors and {warningCount} warnings", recordMessage);
                    }
                    else
                        _taskManager.Write($"There are {errorsCount} errors and {warningCount} warnings");
                }
                // The returned log holds the records of the single-list run, or in the all-lists
                // case the records merged from each nested call.
                return result;
            }
        }
    }
}

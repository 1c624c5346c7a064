/*
 * Builds a two-sheet Excel permissions report for an organization's SharePoint Online site
 * collections, and repairs the OneDrive shortcuts configured for its sites. Both methods run
 * inside a background task from the task manager and hand out one Task.Run job per site. A
 * SemaphoreSlim caps these jobs at five: the loop waits on it before starting each job, and each
 * job releases it in finally. The report gathers every site's list permissions in parallel, then
 * writes rows one at a time into a Permissions sheet and a Groups sheet. The repair reads shortcut
 * rows from the database, groups them by site URL, and merges every library's log records into one
 * shared log under a lock.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.Base.SharePointOnlineServices;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.SharePointOnline
{
    public partial class SharePointOnlineController : ISharePointOnlineController
    {
        /// <summary>
        /// Returns the bytes of the finished .xlsx file. Any failure after the organization check
        /// is logged through the task manager and rethrown.
        /// </summary>
        public async Task<byte[]> GeneratePermissionsReport(int orgItemId)
        {
            // An unknown organization id fails at once, before a background task is started.
            if (_organizationController.GetOrganization(orgItemId) == null)
            {
                throw new Exception($"Can't find org by id {orgItemId}");
            }

            // The using block ends the background task on every path, including the rethrow in the
            // catch below.
            using (RunningBackgroundTask task = _taskManager.StartTask(TaskSource, "GeneratePermissionsReport", orgItemId))
            {
                Stopwatch totalWatch = Stopwatch.StartNew();
                Stopwatch watch = Stopwatch.StartNew();
                // Each site fetched here gets one permissions job below, and its Url is later used
                // as the key into the results.
                SharePointOnlineSiteCollection[] sites = GetAllSharePointOnlineSiteCollections(orgItemId, true);
                watch.Stop();
                _taskManager.Write($"GeneratePermissionsReport: GetAllSharePointOnlineSiteCollections call time elapsed: {watch.Elapsed}");

                // The workbook is built in memory, and the stream's bytes are copied out only
                // after document.Save.
                using (MemoryStream stream = new MemoryStream())
                using (SpreadsheetDocument document = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
                {
                    try
                    {
                        WorkbookPart workbookPart = document.AddWorkbookPart();
                        workbookPart.Workbook = new Workbook();
                        Sheets sheets = new Sheets();
                        workbookPart.Workbook.AppendChild(sheets);

                        // The same graphics and font objects are passed to every SingleRow call,
                        // so every cell of both sheets is measured the same way.
                        Graphics graphics = _exchangeServerController.GetSimpleGraphics(GraphicsUnit.Pixel);
                        var font = _exchangeServerController.GetSimpleFont();

                        WorksheetPart permissionsPart = workbookPart.AddNewPart<WorksheetPart>();
                        Columns permissionsColumns = new Columns();
                        SheetData permissionsData = new SheetData();
                        permissionsPart.Worksheet = new Worksheet();
                        // Both worksheets get the same header-row setup before their Columns and
                        // SheetData children are appended.
                        OpenXMLUtils.AddFrozenHeaderRow(ref permissionsPart, 1d);
                        permissionsPart.Worksheet.AppendChild(permissionsColumns);
                        permissionsPart.Worksheet.AppendChild(permissionsData);
                        string permissionsPartId = workbookPart.GetIdOfPart(permissionsPart);
                        // Permissions is sheet 1 and Groups is sheet 2, in the order they are
                        // appended to Sheets.
                        Sheet permissionsSheet = new Sheet { Id = permissionsPartId, SheetId = 1u, Name = "Permissions" };
                        sheets.Append(permissionsSheet);

                        WorksheetPart groupsPart = workbookPart.AddNewPart<WorksheetPart>();
                        Columns groupsColumns = new Columns();
                        SheetData groupsData = new SheetData();
                        groupsPart.Worksheet = new Worksheet();
                        OpenXMLUtils.AddFrozenHeaderRow(ref groupsPart, 1d);
                        groupsPart.Worksheet.AppendChild(groupsColumns);
                        groupsPart.Worksheet.AppendChild(groupsData);
                        Sheet groupsSheet = new Sheet { Id = workbookPart.GetIdOfPart(groupsPart), SheetId = 2u, Name = "Groups" };
                        sheets.Append(groupsSheet);

                        // Jobs write here from pool threads at the same time, so a concurrent
                        // dictionary is used. Each value maps a site's lists to their permission
                        // entries.
                        var siteLists = new ConcurrentDictionary<string, Dictionary<SiteList, List<LibraryUserPermission>>>();
                        List<Task> tasks = new List<Task>();
                        // At most five site lookups run at once. With 12 sites, the loop blocks on
                        // the sixth Wait until one of the first five jobs calls Release.
                        SemaphoreSlim semaphore = new SemaphoreSlim(5, 5);

                        foreach (SharePointOnlineSiteCollection site in sites)
                        {
                            _taskManager.Write($"[{site.Id}] Waiting for semaphore for {site.Url}");
                            // Wait is synchronous, so the loop thread blocks here until a slot is
                            // free. Every job is started before WhenAll is reached.
                            semaphore.Wait();
                            _taskManager.Write($"[{site.Id}] semaphore has passed");

                            Task siteTask = Task.Run(() =>
                            {
                                try
                                {
                                    // Keyed by URL, so two sites with the same Url would leave
                                    // only the last result stored.
                                    siteLists[site.Url] = GetSiteListsPermissions(orgItemId, site);
                                }
                                finally
                                {
                                    // Release sits in finally so a failing site still frees its
                                    // slot and the loop cannot stall.
                                    semaphore.Release();
                                }
                            });

                            tasks.Add(siteTask);
                        }

                        watch = Stopwatch.StartNew();
                        // If any site job threw, WhenAll rethrows and the outer catch handles it,
                        // so the lookup loop below only runs once every site has a stored entry.
                        await Task.WhenAll(tasks.ToArray());
                        watch.Stop();
                        _taskManager.Write($"GeneratePermissionsReport: items count={sites.Length}, lists time elapsed: {watch.Elapsed}");

                        // Row 1 is the header, and the post-increment makes the first data row 2
                        // in each sheet. The two sheets keep separate counters.
                        uint permissionsRowIndex = 1u;
                        permissionsData.AppendChild(_exchangeServerController.SingleRow(graphics, font, out List<double> permissionsColumnWidths, permissionsRowIndex++, new string[] { "URL", "Object", "Title", "Account", "Permission Type", "Permissions" }));
                        uint groupsRowIndex = 1u;
                        groupsData.AppendChild(_exchangeServerController.SingleRow(graphics, font, out List<double> groupsColumnWidths, groupsRowIndex++, new string[] { "URL", "Object", "Title", "Group", "Account", "Permissions" }));

                        foreach (SharePointOnlineSiteCollection site in sites)
                        {
                            // The outer loop goes over sites, not dictionary order, so rows follow
                            // the order in which the sites were returned.
                            Dictionary<SiteList, List<LibraryUserPermission>> lists = siteLists[site.Url];
                            foreach (SiteList list in lists.Keys)
                            {
                                foreach (LibraryUserPermission permission in lists[list])
                                {
                                    // A failure building one permission row is logged with its
                                    // site, list and principal, and the loop goes on to the next
                                    // entry.
                                    try
                                    {
                                        // The account column shows "DisplayName (UPN)" when a User
                                        // object is attached, and the bare principal name
                                        // otherwise.
                                        Row row = _exchangeServerController.SingleRow(graphics, font, out List<double> widths, permissionsRowIndex++, new string[]
                                        {
                                            site.Url,
                                            "List Item",
                                            list.Name,
                                            permission.User == null ? permission.UserPrincipalName : $"{permission.User.DisplayName} ({permission.UserPrincipalName})",
                                            permission.MemberType.ToString(),
                                            permission.PermissionLevelsStr
                                        });
                                        permissionsData.AppendChild(row);
                                        _exchangeServerController.MergeColumnInfo(permissionsColumnWidths, widths);
                                    }
                                    catch (Exception ex)
                                    {
                                        _taskManager.WriteError(ex, $"site:'{site.Url}' list:'{list.Name}' perm:'{permission.UserPrincipalName}'");
                                    }

                                    // A null Members collection is treated as empty. This block is
                                    // outside the per-row catch, so a failure here ends the whole
                                    // report through the outer catch.
                                    foreach (LibraryUserPermission member in permission.Members ?? new LibraryUserPermission[0])
                                    {
                                        // Each Groups row pairs the group principal from the
                                        // parent entry with one member account and that member's
                                        // permission levels.
                                        Row memberRow = _exchangeServerController.SingleRow(graphics, font, out List<double> memberWidths, groupsRowIndex++, new string[]
                                        {
                                            site.Url,
                                            "List Item",
                                            list.Name,
                                            permission.UserPrincipalName,
                                            member.User == null ? member.UserPrincipalName : $"{member.User.DisplayName} ({member.UserPrincipalName})",
                                            member.PermissionLevelsStr
                                        });
                                        groupsData.AppendChild(memberRow);
                                        _exchangeServerController.MergeColumnInfo(groupsColumnWidths, memberWidths);
                                    }
                                }
                            }
                        }

                        // Column definitions are appended only after every row has been measured,
                        // so they reflect the widths collected from all rows.
                        AppendColumns(permissionsColumns, permissionsColumnWidths);
                        AppendColumns(groupsColumns, groupsColumnWidths);
                        document.Save();

                        totalWatch.Stop();
                        _taskManager.Write($"GeneratePermissionsReport: total time elapsed: {totalWatch.Elapsed}");
                        // The returned array holds a full copy of the stream's contents after the
                        // save.
                        return stream.ToArray();
                    }
                    catch (Exception ex)
                    {
                        // WriteError returns the exception that is thrown, so the caller receives
                        // it after it has been logged with the item id.
                        throw _taskManager.WriteError(ex, $"{nameof(GeneratePermissionsReport)}, itemId={orgItemId}");
                    }
                }
            }
        }

        /// <summary>
        /// Returns a log holding the records of every processed library. The log is empty when no
        /// shortcut rows match the organization.
        /// </summary>
        public async Task<ExternalLog> RepairSharepointOnlineOneDriveShortcuts(int orgItemId, bool findErrorsOnly)
        {
            using (RunningBackgroundTask task = _taskManager.StartTask(TaskSource, "RepairSharepointOnlineOneDriveShortcuts", orgItemId))
            {
                ExternalLog result = new ExternalLog();

                try
                {
                    using (EnterpriseServerContext context = _dbContextFactory.Create())
                    {
                        // Rows with no site URL, no list id, or a null or empty name are skipped.
                        // ToArray runs the query first, so the grouping by SiteUrl happens in
                        // memory.
                        var collection = context.SharepointOnlineOneDriveShortcuts
                            .Where(x => x.OrgItemId == orgItemId && x.SiteUrl != null && x.ListId != null && x.Name != null && x.Name != "")
                            .Select(x => new { x.SiteUrl, ListId = x.ListId.Value, x.ListName })
                            .ToArray()
                            .GroupBy(x => x.SiteUrl)
                            .ToArray();

                        // For example, three matching rows spread over two URLs log "3 shortcut(s)
                        // configured on 2 site(s)".
                        _taskManager.Write($"{collection.Sum(s => s.Count()) } shortcut(s) configured on {collection.Length} site(s)");

                        // A single case-insensitive map is shared by every site job and handed to
                        // each library update.
                        var lockedOneDrives = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        List<Task> tasks = new List<Task>();

                        // Same throttle as the report: the loop blocks on Wait, and each job
                        // releases its slot in finally.
                        SemaphoreSlim semaphore = new SemaphoreSlim(5, 5);

                        // Repairs each configured library of one site (repair mode: missing shortcuts are created, none
                        // renamed or deleted) and adds each library's log records to the shared result.
                        ExternalLog OneSiteProcessing(IGrouping<string, dynamic> siteLists, ExternalLog log, bool errorsOnly, ConcurrentDictionary<string, string> locked)
                        {
                            foreach (var list in siteLists)
                            {
                                var listLog = UpdateSharepointOnlineOneDriveShortcuts(orgItemId, siteLists.Key, (Guid)list.ListId, (string)list.ListName, true, errorsOnly, false, locked);
                                // Several site jobs add to the same Records list at once, so the
                                // append is done while holding a lock on the log.
                                lock (log) log.Records.AddRange(listLog.Records);
                            }
                            return log;
                        }

                        foreach (var site in collection)
                        {
                            _taskManager.Write($"Waiting for semaphore for {site.Key}");
                            // The loop thread blocks here until fewer than five site jobs are
                            // running.
                            semaphore.Wait();
                            _taskManager.Write($"[{site.Key}] semaphore has passed");

                            Task oneSiteProcessingTask = Task.Run(() =>
                            {
                                try
                                {
                                    // Every job adds to the same result instance, so the returned
                                    // value is discarded.
                                    _ = OneSiteProcessing(site, result, findErrorsOnly, lockedOneDrives);
                                }
                                finally
                                {
                                    semaphore.Release();
                                }
                            });

                            tasks.Add(oneSiteProcessingTask);
                        }

                        // The database context stays open until every site job has finished, and a
                        // failing job is rethrown here and passed to the catch below.
                        await Task.WhenAll(tasks.ToArray());
                    }
                }
                catch (Exception ex)
                {
                    // As in the report, the error is logged with the organization id and then
                    // rethrown.
                    throw _taskManager.WriteError(ex, $"RepairSharepointOnlineOneDriveShortcuts({orgItemId})");
                }
                // Returned only when no exception occurred. Its records are grouped per library,
                // but libraries from different sites may be interleaved in any order.
                return result;
            }
        }
    }
}

/*
 * Builds the paged audit log grid. GetAuditLogRecordsPaged normalizes the requested page size and
 * passes the filter's date ranges, item, source, task, customer and severity checkbox criteria to
 * AuditLogHelper. It gets back a DataTable, plus the total row count through an out parameter. Map
 * turns each DataRow into a row of nine cells in a fixed order. The small public helpers supply
 * the severity icon, the localized severity name and the localized task name, and each falls back
 * to a plain value when no shared resource is found.
 */
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Portal.Code.Helpers;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace TalleRex.Portal.Code.DataTableData
{
    public class AuditLogControlDataTable : PageControlDataTable
    {
        /// <summary>
        /// Created once per instance in the constructor; every paging call reaches the stored audit
        /// records through this helper.
        /// </summary>
        private readonly AuditLogHelper _helper;

        public AuditLogControlDataTable()
        {
            _helper = new AuditLogHelper();
        }

        public PageDataTableModel GetAuditLogRecordsPaged(AuditLogControlFilter filter)
        {
            // UserPageSize from the base class replaces the requested size. Its Value is used both
            // for the query and for the returned paging model, so the two always agree.
            filter.PageSize = UserPageSize(filter.PageSize);
            // Filled by the helper's out parameter with the count across all pages, not just the
            // rows returned, so the pager can work out the page numbers.
            var totalRowsCount = 0;

            var table = _helper.GetAuditLogRecordsPaged(
                filter.PageSize.Value,
                filter.StartRowIndex,
                filter.SortColumnWay,
                filter.SDate,
                filter.EDate,
                filter.TSDate,
                filter.TEDate,
                filter.PackageId,
                filter.ItemID,
                filter.TxtItemName,
                filter.DdlSource,
                filter.DdlTask,
                filter.DdlCustomer,
                filter.DdlCustomerOrganization,
                filter.chbInformation,
                filter.chbWarning,
                filter.chbError,
                out totalRowsCount);

            var rows = Map(table);

            return new PageDataTableModel(
                new PageDataTabelPagingModel()
                {
                    TotalItems = totalRowsCount,
                    Page = filter.Page,
                    PageSize = filter.PageSize.Value,
                },
                rows);
        }

        /// <summary>
        /// Map dataTable to PageDataTableRowModel
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        private IEnumerable<PageDataTableRowModel> Map(DataTable table)
        {
            var rows = new List<PageDataTableRowModel>();
            // A null table yields an empty list instead of throwing, so the grid shows no rows.
            if (table == null)
            {
                return rows;
            }

            foreach (DataRow row in table.Rows)
            {
                var newRow = new PageDataTableRowModel();

                var username = row.FieldString("UsernameCustomerOrganization");
                var recordID = row.FieldString("RecordID");
                var severityId = row.FieldInt("SeverityID");
                var startDate = row.FieldDateTime("StartDate", null);
                // logType receives the start date's short date string. Both strings stay empty
                // when StartDate is null or when formatting throws, because the catch blocks
                // swallow any exception.
                string logType = string.Empty, startTime = string.Empty;
                try
                {
                    if (startDate != null)
                    {
                        logType = startDate.Value.ToShortDateString();
                    }
                }
                catch{ }

                try
                {
                    if (startDate != null)
                    {
                        startTime = startDate.Value.ToShortTimeString();
                    }
                }
                catch { }

                // FinishDate contributes only its time part; a record without a finish date gets
                // an empty cell.
                var finishDate = row.FieldDateTime("FinishDate", null);
                var finishTime = string.Empty;
                try
                {
                    if (finishDate != null)
                    {
                        finishTime = finishDate.Value.ToShortTimeString();
                    }
                }
                catch {}
                var sourceName = row.FieldString("SourceName");
                var taskName = row.FieldString("TaskName");
                var item = row.FieldString("ItemName");
                var effectiveUserId = row.FieldString("EffectiveUserID");
                var userId = row.FieldString("UserID");
                var userName = row.FieldString("Username");


                var cellUsername = new DataTableHelper().AddText(username).Build();
                // The severity cell always links to the execution log modal for this record, even
                // when recordID is empty, while the task cell below checks for that case.
                var cellSeverity = new DataTableHelper()
                    .AddModalLink($"/api/auditexecutionlogcontrol/getinfo?recordid={recordID}", x => x
                        .WithMethod("GET")
                        .WithImage(GetIconUrl(severityId), img => img.WithAlt("info"))
                        .WithText(GetAuditLogRecordSeverityName(severityId)))
                    .Build();
                var cellType = new DataTableHelper().AddText(logType).Build();
                var cellTime = new DataTableHelper().AddText(startTime).Build();
                var cellFinishTime = new DataTableHelper().AddText(finishTime).Build();
                // Source names are looked up under "AuditLogSource." plus the raw name. A missing
                // resource shows an empty cell, not the raw source name.
                var cellSource = new DataTableHelper().AddText(PortalUtils.GetSharedLocalizedString("TalleRex", "AuditLogSource." +  sourceName) ?? string.Empty).Build();

                var cellTask = new DataTableHelper();
                // Without a record id the detail modal has nothing to load, so the task cell is
                // left as empty text.
                if (!string.IsNullOrEmpty(recordID))
                {
                    cellTask.AddModalLink($"/api/auditlogcontrol/getinfo?recordid={recordID}", x => x
                        .WithMethod("GET")
                        .WithText(GetAuditLogTaskName(sourceName, taskName)));
                }
                else
                {
                    cellTask.AddText(string.Empty);
                }

                var cellItemName = new DataTableHelper().AddText(PortalAntiXSS.Encode(item), null, false).Build();

                var fieldEffectiveUserId = row.Field<object>("EffectiveUserID");

                // NavigateURL yields an app-relative path, and ToAbsolute turns it into a
                // site-absolute one so the link works from any page depth.
                var userLink = VirtualPathUtility.ToAbsolute(
                        PortalUtils.NavigateURL("UserID", effectiveUserId));

                var cellUser = new DataTableHelper()
                    .AddLink(userLink, x => x.WithText(userName)).Build();

                // The order of this list fixes each value's column position, and all nine cells
                // are added for every row.
                newRow.Cells = new List<PageDataTableCellModel>()
                {
                    cellUsername,
                    cellSeverity,
                    cellType,
                    cellTime,
                    cellFinishTime,
                    cellSource,
                    cellTask.Build(),
                    cellItemName,
                    cellUser
                };

                rows.Add(newRow);
            }

            return rows;
        }

        public string GetAuditLogTaskName(string sourceName, string taskName)
        {
            // Looks up "AuditLogTask.<source>_<task>". For source "Files" and task "UPLOAD" the
            // key is "AuditLogTask.Files_UPLOAD", and the raw task name is shown if no such
            // resource exists.
            return PortalUtils.GetSharedLocalizedString("TalleRex", "AuditLogTask." + sourceName + "_" + taskName) ?? taskName;
        }

        private string GetSharedLocalizedString(string resourseKey)
        {
            return PortalUtils.GetSharedLocalizedString("TalleRex", resourseKey);
        }

        public string GetIconUrl(int severityID)
        {
            // Severity 1 is a warning and 2 is an error. Every other value, including 0 or an
            // unknown code, falls back to the information icon.
            if (severityID == 1)
            {
                return PortalUtils.GetThemedImage("warning_icon_small.gif");
            }
            else if (severityID == 2)
            {
                return PortalUtils.GetThemedImage("error_icon_small.gif");
            }
            else
            {
                return PortalUtils.GetThemedImage("information_icon_small.gif");
            }
        }

        public string GetAuditLogRecordSeverityName(int severityId)
        {
            string val = "Information";
            if (severityId == 1)
            {
                val = "Warning";
            }
            else if (severityId == 2)
            {
                val = "Error";
            }
            // Uses the same 1/2/other mapping as GetIconUrl; the English word is returned when
            // "AuditRecordSeverity.<word>" has no localized text.
            return GetSharedLocalizedString("AuditRecordSeverity." + val) ?? val;
        }

    }
}

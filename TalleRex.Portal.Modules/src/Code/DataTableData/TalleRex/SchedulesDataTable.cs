/*
 * Builds one page of the scheduled-task grid. GetSchedulesPaged fixes the page size, then asks
 * SchedulesHelper for the page of rows and for the total count, using the same recursion, column
 * and query filters. Each DataRow then goes through Map, which turns it into nine cells in a fixed
 * order: name link, task type, next run, last run, enabled mark, start/stop command with status
 * text, last result, package link and user link. Map uses IsScheduleActive and
 * GetAuditLogRecordSeverityName to pick the command and the result text.
 */
using System;
using System.Collections.Generic;
using TalleRex.WebPortal.Models;
using System.Data;
using TalleRex.EnterpriseServer;
using TalleRex.WebPortal.Models.Filters.TalleRex;
using TalleRex.WebPortal.Controls;
using System.Web;
using TalleRex.WebPortal.Code;
using TalleRex.Portal.Code.Helpers;


namespace TalleRex.Portal.Code.DataTableData.TalleRex
{
    public class SchedulesDataTable : PageControlDataTable
    {
        /// <summary>
        /// Created once in the constructor and used for both the page query and the count query.
        /// </summary>
        private readonly SchedulesHelper _helper ;
        public SchedulesDataTable()
	    {
            _helper = new SchedulesHelper();
	    }

        #region Actions

        public PageDataTableModel GetSchedulesPaged(SchedulesFilter filter)
        {
            // PageSize is overwritten before it is used, and later lines read PageSize.Value with
            // no null check.
            filter.PageSize = UserPageSize(filter.PageSize);
            // Exactly the page size is requested, so a page of 10 asks for 10 rows;
            // every row returned is mapped.
            var limit = filter.PageSize.Value;

            // The query is wrapped in percent signs for a LIKE match, and the count call below
            // gets it wrapped the same way.
            var dt = _helper.GetSchedulesPaged(limit, filter.StartRowIndex, filter.SortColumnWay, filter.IsRecursive,
                 filter.FilterColumn, "%" + filter.Query + "%");


            // The count is not given the sort or the start row, so it covers all matching rows and
            // not just this page.
            int totalRowsCount = _helper.GetSchedulesPagedCount(
                                                                 filter.IsRecursive,
                                                                 filter.FilterColumn,
                                                                 "%" + filter.Query + "%");

            var data = new List<PageDataTableRowModel>();

            // A null table gives an empty page, while the total count is still reported.
            if (dt != null && dt.Rows != null)
                foreach (DataRow dr in dt.Rows) { data.Add(Map(dr, filter)); }

            return new PageDataTableModel(
                new PageDataTabelPagingModel { TotalItems = totalRowsCount, Page = filter.Page, PageSize = filter.PageSize.Value },
                data);
        }
        #endregion

        #region Private


        /// <summary>
        /// Cells are appended in column order, so adding or moving a cell here shifts every later
        /// column in the grid.
        /// </summary>
        private PageDataTableRowModel Map(DataRow model, SchedulesFilter filter)
        {
            // Create Row
            var row = new PageDataTableRowModel();
            // Create Cells
            row.Cells = new List<PageDataTableCellModel>();

            string scheduleId = model.FieldString("ScheduleID", "");
            string taskId = model.FieldString("ScheduleTypeID", "");
            string strName = model.FieldString("ScheduleName", "");
            int intName = 0;
            // A schedule id that does not parse as a positive integer leaves
            // intName at 0, which disables the name link below.
            Int32.TryParse(scheduleId, out intName);
            // The nullable value's ToString uses the current culture's date and time format, and
            // the catch turns any failure into empty text.
            DateTime? oNextRun = model.FieldDateTime("NextRun");
            String strNextRun = String.Empty;
            try
            {
                if (oNextRun != null)
                    strNextRun = oNextRun.ToString();
            }
            catch { }
            DateTime? oLastRun = model.FieldDateTime("LastRun");
            String strLastRun = String.Empty;
            try
            {
                if (oLastRun != null)
                    strLastRun = oLastRun.ToString();
            }
            catch { }
            bool enabled = model.FieldBool("Enabled", false);
            int StatusId = model.FieldInt("StatusID", 0);
            int lastResult = model.FieldInt("LastResult", 0);
            string packageId = model.FieldString("PackageID", "");
            string packageName = model.FieldString("PackageName", "");
            int userId = model.FieldInt("UserID", 0);
            string userName = model.FieldString("UserName", "");


            // Name
            PageDataTableCellModel name = new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(EditUrlStat(filter.Pid, "ScheduledTasks", "ScheduleID", scheduleId,
                                                     "edit", "SpaceID=" + PanelSecurity.PackageId)), x =>
                                                     {
                                                         // The link is disabled when intName is 0 or
                                                         // negative, for example when ScheduleID is empty.
                                                         x.IsDisabled(intName > 0 ? false : true).WithText(PortalAntiXSS.Encode(strName));
                                                     }).Build();
            row.Cells.Add(name);

            // Task type
            PageDataTableCellModel taskType = new DataTableHelper().AddText(PortalUtils.GetSharedLocalizedString("TalleRex", "ScheduleType." + taskId), x =>
            {
            }, true).Build();

            row.Cells.Add(taskType);

            // NextRun
            PageDataTableCellModel lastRun = new DataTableHelper().AddText(strNextRun, x =>
            {
            }, true).Build();
            row.Cells.Add(lastRun);

            // LastRun
            PageDataTableCellModel nextRun = new DataTableHelper().AddText(strLastRun, x =>
            {
            }, true).Build();
            row.Cells.Add(nextRun);

            // Status
            PageDataTableCellModel status = new DataTableHelper().AddText("", x =>
            {
                // The cell has no text; an enabled schedule shows only a check-mark glyph through
                // CSS classes, and a disabled one gets no class.
                x.WithCssClass(enabled ? "glyphicon glyphicon-ok" : "");
            }, true).Build();
            row.Cells.Add(status);

            // Only status 2 counts as active: it gets the stop command and icon, and every other
            // status gets start; scheduleId is the command argument.
            var isActive = IsScheduleActive(StatusId);
            // Status 
            PageDataTableCellModel rstatus = new DataTableHelper().AddRowCommand(isActive ? "stop" : "start", scheduleId, x => {
                x.WithImage(isActive ? "App_Themes/Default/Images/stop_24.png" : "App_Themes/Default/Images/play_24.png").WithTooltip(isActive ? "Stop" : "Start").WithCssClass("medium-image");

            }).AddText(PortalUtils.GetSharedLocalizedString("TalleRex", "ScheduleStatus." + ((ScheduleStatus)StatusId).ToString()), x =>
            {
            }, true).Build();
            row.Cells.Add(rstatus);

            // lastResult
            PageDataTableCellModel result = new DataTableHelper().AddText(GetAuditLogRecordSeverityName(lastResult), x =>
            {
            }, true).Build();
            row.Cells.Add(result);

            // Package
            PageDataTableCellModel package = new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(NavigateURL("SpaceID", packageId)), x =>
            {
                x.WithText(packageName);
            }).Build();
            row.Cells.Add(package);

            // User
            PageDataTableCellModel user = new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(PortalUtils.GetUserHomePageUrl(userId)), x =>
            {
                x.WithText(userName);
            }).Build();
            row.Cells.Add(user);

            return row;
        }



        public string NavigateURL(string keyName, string keyValue, params string[] additionalParams)
        {
            return PortalUtils.NavigateURL(keyName, keyValue, additionalParams);
        }

        /// <summary>
        /// Values 1 and 2 map to Warning and Error, and any other value, such as 0, -1 or 3, falls
        /// back to Information. For example, 2 looks up "AuditRecordSeverity.Error", and the
        /// English name is returned if that lookup yields null.
        /// </summary>
        public string GetAuditLogRecordSeverityName(int severityId)
        {
            var SeverityName = "Information";
            if (severityId == 1)
                SeverityName = "Warning";
            else if (severityId == 2)
                SeverityName = "Error";
            return PortalUtils.GetSharedLocalizedString("TalleRex", "AuditRecordSeverity." + SeverityName) ??
                   SeverityName;
        }

        public bool IsScheduleActive(int statusId)
        {
            return statusId == 2;
        }

        #endregion
    }
}

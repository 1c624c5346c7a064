/*
 * Produces the paged, searchable and sortable table of running background tasks. GetRunningTasks
 * fetches the tasks through TasksHelper, narrows them with FilterData, orders them with SortData,
 * records the count, and only then cuts out one page and turns each task into a row with Map.
 * Because the count is taken after filtering but before paging, the pager reflects all matches
 * rather than just the visible page. Task names are shown, searched and sorted by their localized
 * audit-log name from GetAuditLogTaskName, so all three stay consistent.
 */
using TalleRex.EnterpriseServer;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Models.Filters.TalleRex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace TalleRex.Portal.Code.DataTableData.TalleRex
{
    public class TasksDataTable : PageControlDataTable
    {
        /// <summary>
        /// Created once in the constructor and reused for every call on this instance.
        /// </summary>
        private readonly TasksHelper _helper;

        public TasksDataTable()
        {
            this._helper = new TasksHelper();
        }

        public WebPortal.Models.PageDataTableModel GetRunningTasks(TasksFilter filter)
        {
            // The page size returned by UserPageSize replaces the requested one, and that value is
            // used both for Take and in the paging model.
            filter.PageSize = UserPageSize(filter.PageSize);
            BackgroundTask[] tasks = this._helper.GetRunningTasks();
            var totalItems = 0;
            var model = new List<WebPortal.Models.PageDataTableRowModel>();

            // When no task array comes back, the result is an empty table with a total of zero.
            if (tasks != null)
            {
                this.FilterData(ref tasks, filter);
                this.SortData(ref tasks, filter);
                totalItems = tasks.Length;

                // Paging happens last. For example, with StartRowIndex 20 and PageSize 10, the
                // 21st to 30th filtered and sorted tasks become rows.
                tasks = tasks.Skip(filter.StartRowIndex).Take((int)filter.PageSize).ToArray();
                foreach (BackgroundTask task in tasks)
                    model.Add(this.Map(task, filter));
            }

            return new WebPortal.Models.PageDataTableModel(
                new WebPortal.Models.PageDataTabelPagingModel
                {
                    TotalItems = totalItems,
                    Page = filter.Page,
                    PageSize = (int)filter.PageSize
                },
                model);
        }

        private WebPortal.Models.PageDataTableRowModel Map(BackgroundTask model, TasksFilter filter)
        {
            var row = new WebPortal.Models.PageDataTableRowModel() { Cells = new List<WebPortal.Models.PageDataTableCellModel>() };

            // The task name links to the view_details control with TaskID as the key, and the URL
            // is made absolute for the client.
            var taskNameCell = new WebPortal.Code.DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(EditUrl("TaskID", model.TaskId, "view_details",
                filter.Pid, filter.Mid)), x => x.WithText(this.GetAuditLogTaskName(model.Source, model.TaskName))).Build();

            row.Cells.Add(taskNameCell);

            var itemNameCell = new WebPortal.Code.DataTableHelper().AddText(model.ItemName ?? string.Empty).Build();
            row.Cells.Add(itemNameCell);

            var startDateCell = new WebPortal.Code.DataTableHelper().AddText(model.StartDate.ToString()).Build();
            row.Cells.Add(startDateCell);

            // Elapsed time is measured against the local clock when the row is built, so it grows
            // on every refresh.
            var duration = DateTime.Now - model.StartDate;
            var durationCell = new WebPortal.Code.DataTableHelper().AddText(this.FormatDuration(duration)).Build();
            row.Cells.Add(durationCell);

            // The stop command carries the TaskId as its argument and asks for confirmation first.
            var stopCommandCell = new WebPortal.Code.DataTableHelper()
                .AddRowCommand("stop", model.TaskId, x => x.WithConfirmation("Do you really want to terminate this task?").WithText(("<a>Stop</a>"))).Build();

            row.Cells.Add(stopCommandCell);

            return row;
        }

        public string GetAuditLogTaskName(string sourceName, string taskName)
        {
            // The lookup key joins the source and the task name. For example, source "USER" and
            // task "ADD" give "AuditLogTask.USER_ADD". When no localized string is found, the raw
            // task name is returned.
            var span = PortalUtils.GetSharedLocalizedString("TalleRex", "AuditLogTask." + sourceName + "_" + taskName);
            return span != null ? span : taskName;
        }

        /// <summary>
        /// Each component is zero-padded to two digits. For example, 2 hours, 5 minutes and 9
        /// seconds give "02:05:09".
        /// </summary>
        private string FormatDuration(TimeSpan duration) => 
            string.Format("{0}:{1}:{2}", duration.Hours.ToString().PadLeft(2, '0'), duration.Minutes.ToString().PadLeft(2, '0'), duration.Seconds.ToString().PadLeft(2, '0'));

        private void SortData(ref BackgroundTask[] data, TasksFilter filter)
        {
            // Both a column and a direction are required; otherwise the order from the helper is
            // kept.
            if (string.IsNullOrWhiteSpace(filter.SortColumn) || string.IsNullOrWhiteSpace(filter.SortWay))
                return;

            string sortColumn = filter.SortColumn.ToLower();
            string sortWay = filter.SortWay.ToLower();
            // Column names are compared in lower case. An unknown column leaves the order
            // unchanged, and any direction other than "desc" sorts ascending.
            switch (sortColumn)
            {
                case "gvtasksname":
                    data = sortWay == "desc" ? data.OrderByDescending(x => this.GetAuditLogTaskName(x.Source, x.TaskName)).ToArray() :
                    data.OrderBy(x => this.GetAuditLogTaskName(x.Source, x.TaskName)).ToArray();
                    break;
                case "itemname":
                    data = sortWay == "desc" ? data.OrderByDescending(x => x.ItemName).ToArray() : data.OrderBy(x => x.ItemName).ToArray();
                    break;
                case "startdate":
                    data = sortWay == "desc" ? data.OrderByDescending(x => x.StartDate).ToArray() : data.OrderBy(x => x.StartDate).ToArray();
                    break;
                // Duration is sorted by start date in the opposite direction, because an earlier
                // start means a longer run. So "desc" orders by StartDate ascending.
                case "gvtasksduration":
                    data = sortWay == "desc" ? data.OrderBy(x => x.StartDate).ToArray() : data.OrderByDescending(x => x.StartDate).ToArray();
                    break;
            }
        }

        private void FilterData(ref BackgroundTask[] data, TasksFilter filter)
        {
            // Searching needs both a column and a query; otherwise all tasks pass.
            if (string.IsNullOrWhiteSpace(filter.FilterColumn) || string.IsNullOrWhiteSpace(filter.Query))
                return;

            string filterColumn = filter.FilterColumn.ToLower();
            // The query and each compared value are both lower-cased, giving a case-insensitive
            // substring match.
            string filterValue = filter.Query.ToLower();

            switch (filterColumn)
            {
                case "gvtasksname":
                    // The search runs on the localized name shown in the table, and tasks with a
                    // null TaskName are dropped.
                    data = data.Where(x => x.TaskName != null && this.GetAuditLogTaskName(x.Source, x.TaskName).ToLower().Contains(filterValue)).ToArray();
                    break;
                case "itemname":
                    data = data.Where(x => x.ItemName != null && x.ItemName.ToLower().Contains(filterValue)).ToArray();
                    break;
                case "startdate":
                    // The start date is matched against its default string form, the same text
                    // shown in the start date cell.
                    data = data.Where(x => x.StartDate.ToString().ToLower().Contains(filterValue)).ToArray();
                    break;
            }
        }
    }
}

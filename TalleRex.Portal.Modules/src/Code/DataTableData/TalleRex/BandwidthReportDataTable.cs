/*
 * Builds the paged bandwidth usage report grid. GetPackagesBandwidthPaged overwrites the filter's
 * page size, then fetches one page of package rows and a total count from ReportsHelper for the
 * filter's space and date range. Map turns each DataRow into eight cells. Map calls BindUser and
 * BindComments first, because they fill instance fields (Text, NavigateUrl, AlternateText,
 * ToolTip, Visible) that it then reads to build the user cell.
 */
using System;
using System.Globalization;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;
using System.Collections.Generic;
using System.Data;


namespace TalleRex.Portal.Code.DataTableData.TalleRex
{
    public class BandwidthReportDataTable : PageControlDataTable
    {
        private readonly ReportsHelper _helper;
        public BandwidthReportDataTable()
        {
            _helper = new ReportsHelper();
        }
		public PageDataTableModel GetPackagesBandwidthPaged(BandwidthReportFilter filter)
        {
            // The page size comes from the user's display preference and replaces whatever the
            // caller set. The later PageSize.Value reads depend on it being assigned here.
            filter.PageSize = UsersHelper.GetDisplayItemsPerPage();

            // A SpaceID of 0 is sent as -1 to the paged query. The rows come back as a DataTable
            // that may be null.
            var dt = _helper.GetPackagesBandwidthPaged(
                filter.SpaceID != 0 ? filter.SpaceID : -1,
                filter.PageSize.Value, filter.StartRowIndex, filter.SortColumnWay,filter.calStartDate,filter.calEndDate);

            // The pager's total comes from a separate count query over the filter's space and
            // dates, not from the number of rows on this page.
            var totalitems = _helper.GetPackagesBandwidthPagedCount(filter.SpaceID, filter.calStartDate, filter.calEndDate);
            var list = new List<PageDataTableRowModel>();
            // A null table gives an empty row list, while the total count is still reported.
            if (dt != null)
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(Map(row, filter));
                }

            return new PageDataTableModel(new PageDataTabelPagingModel { TotalItems = totalitems, Page = filter.Page, PageSize = filter.PageSize.Value }, list);
        }
		
        /// <summary>
        /// Adds cells in a fixed order that has to match the grid's columns: edit link, package
        /// name, status, allocated quota, bandwidth, usage percentage, user with optional notes
        /// icon, and package count.
        /// </summary>
        private PageDataTableRowModel Map(DataRow model, BandwidthReportFilter filter)
        {
            var item = new PageDataTableRowModel();
            item.Cells = new List<PageDataTableCellModel>();

        var SpaceID = model.FieldString("PackageID");
        var PackagesNumber = model.FieldInt("PackagesNumber");
        // The count is read twice: as an int to choose between a link and plain text, and as a
        // string for the last cell.
        var PackagesNumberStr = model.FieldString("PackagesNumber");

        var packageName = model.FieldString("PackageName");
        var packageStatus = model.FieldInt("StatusID");
        var QuotaValue = model.FieldInt("QuotaValue");
        var Bandwidth = model.FieldString("Bandwidth");
        var UsagePercentageStr = model.FieldString("UsagePercentage");

        var username = model.FieldString("Username");
        var userId = model.FieldInt("userID");
        var userComments = model.FieldString("UserComments");

        // Edit
        var dataTableModel = new DataTableHelper().AddLink(
                VirtualPathUtility.ToAbsolute(PageControlDataTable.EditUrlStat(filter.Pid, "BandwidthReport", "SpaceID", SpaceID, "edit", "StartDate=" + DateTime.Parse(filter.calStartDate, CultureInfo.CurrentCulture).Ticks.ToString(), "EndDate=" + DateTime.Parse(filter.calEndDate, CultureInfo.CurrentCulture).Ticks.ToString())),
                x => x.WithImage("App_Themes/Default/images/flashlight_24.png")).Build();
        // The edit link carries the start and end dates as DateTime ticks parsed with the current
        // culture. A date string that does not parse under that culture throws FormatException,
        // which fails the whole page.
        item.Cells.Add(dataTableModel);

        // packageName
            DataTableHelper dtHelper = new DataTableHelper();
            // Only a positive PackagesNumber makes the name a link to the space, with the date
            // range passed as ticks. Zero or less shows the name as plain text.
            if (PackagesNumber > 0)
            {
                dtHelper.AddLink(
                VirtualPathUtility.ToAbsolute(PortalUtils.NavigateURL("SpaceID", SpaceID, "StartDate=" + DateTime.Parse(filter.calStartDate, CultureInfo.CurrentCulture).Ticks.ToString(), "EndDate=" + DateTime.Parse(filter.calEndDate, CultureInfo.CurrentCulture).Ticks.ToString())), x => x.WithText(packageName));
            }
            else
            {
                dtHelper.AddText(packageName);
            }
            PageDataTableCellModel _item = dtHelper.Build();
            item.Cells.Add(_item); 
            
            // Package Status
            var packageStatusModel = new DataTableHelper().AddText(PanelFormatter.GetPackageStatusName(packageStatus)).Build();
            item.Cells.Add(packageStatusModel);

            // QuotaValue
            var QuotaValueModel = new DataTableHelper().AddText(GetAllocatedValue(QuotaValue)).Build();
            item.Cells.Add(QuotaValueModel);
            
            // Bandwidth
            var BandwidthModel = new DataTableHelper().AddText(Bandwidth).Build();
            item.Cells.Add(BandwidthModel);

            // UsagePercentage
            var UsagePercentageModel = new DataTableHelper().AddText(UsagePercentageStr, x => x.WithCssClass("data-usage")).Build();
            item.Cells.Add(UsagePercentageModel);

            // contains Username And Comments
            BindUser(username, userId);
            // BindUser and BindComments must run before the user cell is assembled, because the
            // link text, URL and notes icon below read the fields they set.
            BindComments(userComments);
            var userHelper = new DataTableHelper().AddLink(
                VirtualPathUtility.ToAbsolute(NavigateUrl),
                x => x.WithText(Text));
            // The notes icon is added only when BindComments found a non-empty comment.
            if (Visible)
            {
                userHelper.AddImage(
                    "App_Themes/Default/images/notes_16.png",
                    x => x.WithAlt(AlternateText).WithTooltip(ToolTip));
            }
            item.Cells.Add(userHelper.Build());

            // PackagesNumber
            var PackagesNumberModel = new DataTableHelper().AddText(PackagesNumberStr).Build();
            item.Cells.Add(PackagesNumberModel);

            return item;
        }
        /// <summary>
        /// Returns "Unlimited" for -1 and otherwise the number as text, for example 500 gives
        /// "500".
        /// </summary>
        public string GetAllocatedValue(int val)
        {
            if (val == -1)
                return "Unlimited";
            else
                return val.ToString();
        }
        /// <summary>
        /// These fields hold per-row values written by BindUser and BindComments and read by Map.
        /// They live on the instance, so they persist from one row to the next.
        /// </summary>
        private string Text, NavigateUrl;
        private string AlternateText, ToolTip;
        private bool Visible;
        /// <summary>
        /// A username from the row is used directly. Without one, the user is looked up by id, any
        /// exception from the lookup is discarded, and Text and NavigateUrl are assigned only if a
        /// user comes back.
        /// </summary>
        private void BindUser(string username, int UserId)
        {
            if (username == null)
            {
                UserInfo user = null;
                try
                {
                    user = UsersHelper.GetUser(UserId, false);
                }
                catch { }
                if (user != null)
                {
                    Text = user.Username;
                    NavigateUrl = PortalUtils.GetUserHomePageUrl(UserId);
                }
            }
            if(username!=null)
            {
                Text = username;
                NavigateUrl = PortalUtils.GetUserHomePageUrl(UserId);
            }
        }
        /// <summary>
        /// Null or empty comments hide the notes icon. Otherwise newlines become &lt;br/&gt; in
        /// both texts, and only AlternateText drops carriage returns: "a\r\nb" gives AlternateText
        /// "a&lt;br/&gt;b" and ToolTip "a\r&lt;br/&gt;b".
        /// </summary>
        private void BindComments(string Comments)
        {
            if (!String.IsNullOrEmpty(Comments))
            {
                Visible = true;
                AlternateText = Comments.Replace("\n", "<br/>").Replace("\r", "");
                ToolTip = Comments.Replace("\n", "<br/>");
            }
            else
            {
               Visible = false;
            }
        }
    }
}

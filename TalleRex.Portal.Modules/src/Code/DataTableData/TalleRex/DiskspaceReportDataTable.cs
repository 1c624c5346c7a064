/*
 * Builds the paged disk space usage report grid, with the same flow as the bandwidth report but no
 * date range. GetPackagesDiskspacePaged pulls one page of package rows and a total count through
 * ReportsHelper, and Map converts each DataRow into eight cells. Quota, used space and usage
 * percentage are formatted by DiskspaceReportDataTableHelper from the raw integer values. BindUser
 * and BindComments set the instance fields that the user cell reads.
 */
using System.Data;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Models;
using System.Web;
using System.Collections.Generic;
using TalleRex.WebPortal.Models.Filters.TalleRex;


namespace TalleRex.Portal.Code.DataTableData.TalleRex
{
    public class DiskspaceReportDataTable : PageControlDataTable
    {
        private readonly ReportsHelper _helper;
        public DiskspaceReportDataTable()
        {
            _helper = new ReportsHelper();
        }

        public PageDataTableModel GetPackagesDiskspacePaged(DiskspaceReportFilter filter)
        {
            // The page size is taken from the user's display preference and overrides the caller's
            // value; PageSize.Value below relies on it.
            filter.PageSize = UsersHelper.GetDisplayItemsPerPage();

            // A SpaceID of 0 is sent as -1 to the paged query.
            var dt = _helper.GetPackagesDiskspacePaged(
                filter.SpaceID != 0 ? filter.SpaceID : -1,
                filter.PageSize.Value, filter.StartRowIndex, filter.SortColumnWay);

            var totalitems = _helper.GetPackagesDiskspacePagedCount(filter.SpaceID);
            var list = new List<PageDataTableRowModel>();
            // A null table yields no rows, while the total count is still reported to the pager.
            if (dt != null)
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(Map(row, filter));
                }

            return new PageDataTableModel(new PageDataTabelPagingModel { TotalItems = totalitems, Page = filter.Page, PageSize = filter.PageSize.Value }, list);
        }

        /// <summary>
        /// Cell order is fixed and has to match the grid's columns: edit link, package name,
        /// status, quota, used space, usage percentage, user with optional notes icon, and package
        /// count.
        /// </summary>
        private PageDataTableRowModel Map(DataRow model, DiskspaceReportFilter filter)
        {
            var item = new PageDataTableRowModel();
            item.Cells = new List<PageDataTableCellModel>();

        var SpaceID = model.FieldString("PackageID");
        var PackagesNumber = model.FieldInt("PackagesNumber");
        // PackagesNumber is read as an int for the link decision and as a string for display.
        var PackagesNumberStr = model.FieldString("PackagesNumber");

        var packageName = model.FieldString("PackageName");
        var packageStatus = model.FieldInt("StatusID");
        var QuotaValue = model.FieldInt("QuotaValue");
        var Diskspace = model.FieldInt("Diskspace");

        var username = model.FieldString("Username");
        var userId = model.FieldInt("UserID");
        var userComments = model.FieldString("UserComments");

        // Edit
        var dataTableModel = new DataTableHelper().AddLink(
                VirtualPathUtility.ToAbsolute(PageControlDataTable.EditUrlStat(filter.Pid, "DiskspaceReport", "SpaceID", SpaceID, "edit", null)),
                x => x.WithImage("App_Themes/Default/images/flashlight_24.png")).Build();
        // The edit link to the DiskspaceReport control carries only the space id, with null for
        // the extra arguments.
        item.Cells.Add(dataTableModel);

        // packageName
        DataTableHelper dtHelper = new DataTableHelper();
        // A positive package count links the name to the space; zero or less renders it as plain
        // text.
        if (PackagesNumber > 0)
        {
            dtHelper.AddLink(
                VirtualPathUtility.ToAbsolute(PortalUtils.NavigateURL("SpaceID", SpaceID)), x => x.WithText(packageName));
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
        var QuotaValueModel = new DataTableHelper().AddText(DiskspaceReportDataTableHelper.GetAllocatedValueInGbText(QuotaValue)).Build();
        item.Cells.Add(QuotaValueModel);

        // Diskspace
        var DiskspaceModel = new DataTableHelper().AddText(DiskspaceReportDataTableHelper.GetDiskspaceValueInGbText(Diskspace)).Build();
        // Quota and used space are passed as raw ints, and the helper does the conversion to GB
        // text.
        item.Cells.Add(DiskspaceModel);

        // Usage in percentage
        var DiskspaceInPercModel = new DataTableHelper().AddText(DiskspaceReportDataTableHelper.GetDiskspaceUsageInPercText(QuotaValue, Diskspace), 
            x => x.WithCssClass("data-usage")).Build();
        // The helper computes the percentage from quota and used space together, and the cell gets
        // the data-usage CSS class.
        item.Cells.Add(DiskspaceInPercModel);

        // contains Username And Comments
        BindUser(username, userId);
        // These calls must come before the user cell is built, because it reads Text, NavigateUrl,
        // Visible, AlternateText and ToolTip.
        BindComments(userComments);
        var userHelper = new DataTableHelper().AddLink(
            VirtualPathUtility.ToAbsolute(NavigateUrl),
            x => x.WithText(Text));
        // The notes icon appears only when the row has a non-empty comment.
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
        /// These fields hold per-row values that BindUser and BindComments write and Map reads.
        /// They stay on the instance between rows.
        /// </summary>
        private string Text, NavigateUrl;
        private string AlternateText, ToolTip;
        private bool Visible;
        /// <summary>
        /// A non-null username is used as is. Otherwise the user is fetched by id, with exceptions
        /// swallowed, and the fields are assigned only when a user is returned.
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
            if (username != null)
            {
                Text = username;
                NavigateUrl = PortalUtils.GetUserHomePageUrl(UserId);
            }
        }
        /// <summary>
        /// An empty or null comment hides the icon. Otherwise \n becomes &lt;br/&gt; in both texts,
        /// and only AlternateText also strips \r.
        /// </summary>
        private void BindComments(string Comments)
        {
            if (!string.IsNullOrEmpty(Comments))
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

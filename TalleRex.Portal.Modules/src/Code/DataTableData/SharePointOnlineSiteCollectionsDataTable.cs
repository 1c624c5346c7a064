/*
 * Turns SharePoint Online site data for the current item into page table models. The paged site
 * collection list comes from the helper using the filter's search, sort and paging values. The
 * disk space list comes from a single service call and is returned unpaged. Each record passes
 * through the Map overload that matches its type, and that overload builds one row of cells with
 * DataTableHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.Portal.Code.DataTableData
{
    public class SharePointOnlineSiteCollectionsDataTable : PageControlDataTable
    {
        /// <summary>
        /// Created once in the constructor; only the paged site collection method uses it.
        /// </summary>
        private readonly SharePointOnlineSiteCollectionsHelper _helper;
        public SharePointOnlineSiteCollectionsDataTable()
        {
            _helper = new SharePointOnlineSiteCollectionsHelper();
        }

        public PageDataTableModel GetSharePointOnlineDataUsage(SharePointOnlineSiteCollectionsFilter filter)
        {
            // Filled by the service call as a status code; any negative value makes the method
            // return null rather than a table.
            int outcome;
            var sharePointSites = ES.Services.SharePointOnline.GetSharePointOnlineSitesDiskSpace(PanelRequest.ItemID, out outcome);

            if (outcome < 0)
            {
                return null;
            }

            // A single entry with an empty Url is treated as no data, so the caller gets null
            // instead of a one-row table.
            if (sharePointSites != null && sharePointSites.Length == 1 && String.IsNullOrEmpty(sharePointSites[0].Url))
            {
                return null;
            }

            if (sharePointSites != null)
            {
                // The element type selects the disk space Map overload, so each row here has a Url
                // cell and a size cell.
                var data = sharePointSites.Select(x => Map(x, filter)).ToList();

                // Page and PageSize are not set here because every site is returned in this one
                // model.
                return new PageDataTableModel(new PageDataTabelPagingModel { TotalItems = sharePointSites.Length }, data);
            }

            return null;
        }

        public PageDataTableModel GetSharePointOnlineSiteCollectionPaged(SharePointOnlineSiteCollectionsFilter filter)
        {
            // UserPageSize sets PageSize before .Value is read below and before it is copied into
            // the paging model.
            filter.PageSize = UserPageSize(filter.PageSize);
            var list = _helper.GetSharePointSiteCollectionPaged(filter.SpaceID, filter.ItemID, filter.FilterColumn, filter.Query, filter.PageSize.Value, filter.StartRowIndex, filter.SortColumnWay);
            var data = list.SiteCollections.Select(x => Map(x, filter)).ToList();

            // TotalItems is the helper's overall row count, not the rows on this page; 45 matching
            // sites with a page size of 10 give 10 rows here and TotalItems 45.
            return new PageDataTableModel(new PageDataTabelPagingModel { TotalItems = list.TotalRowCount, Page = filter.Page, PageSize = filter.PageSize.Value }, data);
        }

        /// <summary>
        /// Builds three cells in a fixed order: a link to the edit page, the owner text and a
        /// delete command.
        /// </summary>
        private PageDataTableRowModel Map(Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection data, SharePointOnlineSiteCollectionsFilter filter)
        {
            var row = new PageDataTableRowModel();

            var link = new DataTableHelper()
                .AddLink(VirtualPathUtility.ToAbsolute(GetSiteCollectionEditUrl(data.Id.ToString(), filter.Pid, filter.Mid)),
                    x =>
                    {
                        x.WithText(data.Url);
                    })
                .Build();

            var owner = new DataTableHelper()
                .AddText(data.OwnerName + (String.IsNullOrWhiteSpace(data.OwnerEmail) ? "" : " (" + data.OwnerEmail + ")"))
                .Build();

            // Sends the site collection Id with the DeleteItem command, and the user must confirm
            // before it runs.
            var commands = new DataTableHelper().AddRowCommand("DeleteItem", data.Id.ToString(),
                x =>
                {
                    x.WithConfirmation("Remove this item?")
                        .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))
                        .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdDelete.ToolTip", "exchangeserver", filter.Ctl));
                })
                .Build();

            row.Cells = new List<PageDataTableCellModel>
            {
                link,
                owner,
                commands
            };

            return row;
        }

        private PageDataTableRowModel Map(Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteDiskSpace data, SharePointOnlineSiteCollectionsFilter filter)
        {
            var row = new PageDataTableRowModel();

            var link = new DataTableHelper()
                .AddText(data.Url)
                .Build();

            var owner = new DataTableHelper()
                .AddText(data.DiskSpace.ToString("F"))
                .Build();

            row.Cells = new List<PageDataTableCellModel>
            {
                link,
                owner
            };

            return row;
        }

        /// <summary>
        /// Points to the edit_sitecollection page for the current package, passing SiteCollectionID
        /// and the current ItemID as extra parameters.
        /// </summary>
        public string GetSiteCollectionEditUrl(string siteCollectionId, string pid, int mid)
        {
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(), "sharepoint_online_edit_sitecollection", pid, mid, new[] { "SiteCollectionID=" + siteCollectionId, "ItemID=" + PanelRequest.ItemID.ToString() });
        }
    }
}

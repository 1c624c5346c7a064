/*
 * Builds one page of a data table of SharePoint enterprise site collections. The helper is called
 * twice with the same filter criteria: once for the rows of the requested page and once for the
 * total number of matches. Each returned site collection is mapped to a three-cell row: a link to
 * its edit page labelled with its physical address, its owner name, and a delete command. The edit
 * URL draws the package and item ids from the current panel context rather than from the filter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.Portal.Code.DataTableData
{
    public class HostedSharePointEnterpriseSiteCollectionsDataTable : PageControlDataTable
    {
        /// <summary>
        /// Created in the constructor and used by both the page query and the count query.
        /// </summary>
        private readonly HostedSharePointEnterpriseSiteCollectionsHelper _helper;

        public HostedSharePointEnterpriseSiteCollectionsDataTable()
        {
            _helper = new HostedSharePointEnterpriseSiteCollectionsHelper();
        }

        public PageDataTableModel GetSharePointEnterpriseSiteCollectionPaged(HostedSharePointEnterpriseSiteCollectionsFilter filter)
        {
            // The page size is normalised before any query and written back into the filter, so
            // the query and the paging model report the same size.
            filter.PageSize = UserPageSize(filter.PageSize);
            var org = _helper.GetSharePointEnterpriseSiteCollectionPaged(
                filter.SpaceID,
                filter.ItemID,
                filter.FilterColumn,
                filter.Query,
                filter.PageSize.Value,
                filter.StartRowIndex,
                filter.SortColumnWay);

            // Same criteria as the page query but without size, start row or sort, so TotalItems
            // counts every match: 45 matches with page size 20 give 20 rows and TotalItems 45.
            var count = _helper.GetSharePointEnterpriseSiteCollectionPagedCount(
                filter.SpaceID,
                filter.ItemID,
                filter.FilterColumn,
                filter.Query);

            var items = org.Select(x =>
                    {
                        return Map(x, filter);
                    }).ToList();
            // The page number comes straight from the filter, while the rows were selected by
            // StartRowIndex, so the two must agree in the filter.
            return new PageDataTableModel(new PageDataTabelPagingModel
            {
                TotalItems = count,
                Page = filter.Page,
                PageSize = filter.PageSize.Value
            }, items);
        }



        /// <summary>
        /// Cells are added in column order: link, owner name, delete command.
        /// </summary>
        private PageDataTableRowModel Map(Providers.SharePoint.SharePointEnterpriseSiteCollection data, HostedSharePointEnterpriseSiteCollectionsFilter filter)
        {
            var row = new PageDataTableRowModel();
            // ToAbsolute resolves the path returned by GetSiteCollectionEditUrl against the
            // application root.
            var cell1 = new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(GetSiteCollectionEditUrl(
                    data.Id.ToString(),
                    filter.Pid,
                    filter.Mid)), x => { x.WithText(data.PhysicalAddress); }).Build();
            var cell2 = new DataTableHelper().AddText(data.OwnerName).Build();

            var cell3 =
                new DataTableHelper()
                    .AddRowCommand("DeleteItem", data.Id.ToString(),
                        x =>
                        {
                            // The user must confirm before the DeleteItem command is raised with
                            // this site collection's Id as its argument.
                            x.WithConfirmation("Remove this item?")
                                .WithImage(
                                    OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif")
                                )
                                .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdDelete.ToolTip",
                                    "exchangeserver", filter.Ctl));
                        }).Build();

            row.Cells = new List<PageDataTableCellModel> { cell1, cell2, cell3 };
            return row;
        }

        /// <summary>
        /// SpaceID comes from PanelSecurity.PackageId and ItemID from the current request, so this
        /// only works inside a request carrying those values.
        /// </summary>
        public string GetSiteCollectionEditUrl(string siteCollectionId, string pid, int mid)
        {
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(), "sharepoint_enterprise_edit_sitecollection",
                pid, mid, "SiteCollectionID=" + siteCollectionId, "ItemID=" + PanelRequest.ItemID);
                        
        }

    }
}

/*
 * Builds a table of disk space per SharePoint site for the organization named by the request's
 * ItemID, calling the enterprise service directly. It returns null when the service reports an
 * error, when the result is null, or when it holds only one entry with no URL. Otherwise each site
 * becomes a two-cell row with its URL and disk space. All sites go on one page, so only TotalItems
 * is set.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.Portal.Code.DataTableData
{
    public class HostedSharePointEnterpriseStorageUsageDataTable : PageControlDataTable
    {
        private readonly HostedSharePointEnterpriseSiteCollectionsHelper _helper;

        public HostedSharePointEnterpriseStorageUsageDataTable()
        {
            _helper = new HostedSharePointEnterpriseSiteCollectionsHelper();
        }

        public PageDataTableModel GetSharePointEnterpriseDataUsage(HostedSharePointEnterpriseStorageUsageFilter filter)
        {
            // Filled by the service; any negative value is treated as failure and yields no table.
            int errorCodeRef;
            var diskspace = ES.Services.HostedSharePointServersEnt
                .Enterprise_CalculateSharePointSitesDiskSpace(PanelRequest.ItemID, out errorCodeRef);

            if (errorCodeRef < 0)
                return null;

            // A lone entry with an empty Url counts as no data: one entry with Url "" returns
            // null, while two entries are always mapped.
            if (diskspace != null && (diskspace.Length == 1 && string.IsNullOrEmpty(diskspace[0].Url)))
                return null;

            if (diskspace != null)
            {
                var items = diskspace.Select(x =>
                {
                    return Map(x, filter);
                }).ToList();
                // All sites fit on one page, so only TotalItems, the array length, is set.
                return new PageDataTableModel(
                    new PageDataTabelPagingModel
                    {
                        TotalItems = diskspace.Length
                    }, items);
            }
            return null;
        }


        private PageDataTableRowModel Map(Providers.SharePoint.SharePointSiteDiskSpace data, HostedSharePointEnterpriseStorageUsageFilter filter)
        {
            var row = new PageDataTableRowModel();


            var cell1 = new DataTableHelper().AddText(data.Url).Build();
            // Disk space is shown as the raw number with no unit formatting.
            var cell2 = new DataTableHelper().AddText(data.DiskSpace.ToString()).Build();

            row.Cells = new List<PageDataTableCellModel> { cell1, cell2 };
            return row;
        }
    }
}

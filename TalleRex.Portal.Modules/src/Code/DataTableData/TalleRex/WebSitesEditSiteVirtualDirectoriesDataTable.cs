/*
 * Lists the virtual directories of the current web site as a single-page table. Each row shows the
 * directory name, linked to its edit page, and its content path. GetVirtualDirectories fetches the
 * directories and hands each one to Map, which uses GetEditUrl for the link.
 */
using TalleRex.Providers.Web;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;
using System.Collections.Generic;
using System.Web;

namespace TalleRex.Portal.Code.DataTableData.TalleRex
{
    public class WebSitesEditSiteVirtualDirectoriesDataTable : PageControlDataTable
    {
        public PageDataTableModel GetVirtualDirectories(WebSitesEditSiteVirtualDirectoriesFilter filter)
        {
            var virtualDirectories = ES.Services.WebServers.GetVirtualDirectories(PanelRequest.ItemID);
            // A null result counts as zero directories and produces an empty table.
            var totalItems = virtualDirectories?.Length ?? 0;
            var tableBodyModel = new List<PageDataTableRowModel>();

            if (virtualDirectories != null)
            {
                foreach (var virtualDirectory in virtualDirectories)
                {
                    tableBodyModel.Add(Map(virtualDirectory, filter));
                }
            }

            // PageSize equals the total and no slicing is done, so every directory appears on one
            // page.
            return new PageDataTableModel(
                new PageDataTabelPagingModel
                {
                    TotalItems = totalItems,
                    Page = filter.Page,
                    PageSize = totalItems
                },
                tableBodyModel);
        }

        private PageDataTableRowModel Map(WebVirtualDirectory model, WebSitesEditSiteVirtualDirectoriesFilter filter)
        {
            var row = new PageDataTableRowModel() { Cells = new List<PageDataTableCellModel>() };

            // The name cell links to the edit page built by GetEditUrl for this directory.
            var nameCell = new WebPortal.Code.DataTableHelper().AddLink(GetEditUrl(model, filter), x => x.WithText(model.Name)).Build();
            row.Cells.Add(nameCell);

            var pathCell = new WebPortal.Code.DataTableHelper().AddText(model.ContentPath).Build();
            row.Cells.Add(pathCell);

            return row;
        }

        /// <summary>
        /// The edit URL uses the current ItemID as its key and edit_vdir as the control, plus the
        /// filter's Pid and Mid. It also passes the directory name as VirtDir and the current
        /// package as SpaceID, then is made absolute.
        /// </summary>
        private string GetEditUrl(WebVirtualDirectory model, WebSitesEditSiteVirtualDirectoriesFilter filter) => VirtualPathUtility.ToAbsolute(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "edit_vdir",
            filter.Pid, filter.Mid, $"VirtDir={model.Name}", $"SpaceID={PanelSecurity.PackageId}"));
    }
}

/*
 * Builds one page of storage spaces for a data table. Paging, sorting and the query go to
 * SsHelper, which returns the page and the total count separately. For each space, the code checks
 * whether it is in use through its folders and virtual machines. It then resolves the service name
 * and renders the sizes in gigabytes. A volume-name column appears only when S2D is enabled, so
 * the number of cells per row depends on that setting. The delete command is offered only for
 * spaces that are not in use.
 */
using TalleRex.WebPortal.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.Providers.StorageSpaces;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal.Models.Filters.StorageSpaces;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.Code.DataTableData.StorageSpaces
{
    public class StorageSpacesListDataTable : PageControlDataTable
    {
        private readonly SsHelper _helper;

        public StorageSpacesListDataTable()
        {
            _helper = new SsHelper();
        }

        public PageDataTableModel GetStorageSpacePaged(StorageSpacesListFilter filter)
        {
            filter.PageSize = UserPageSize(filter.PageSize);

            var spaces = _helper.GetStorageSpacePaged(filter.PageSize.Value, filter.StartRowIndex, filter.SortColumnWay, filter.Query);
            var count = _helper.GetStorageSpacePagedCount(filter.Query);

            var rows = spaces.Select(x => Map(x, filter)).ToList();

            return new PageDataTableModel(new PageDataTabelPagingModel()
            {
                TotalItems = count,
                Page = filter.Page,
                PageSize = filter.PageSize.Value
            },
                rows);
        }

        private PageDataTableRowModel Map(StorageSpace data, StorageSpacesListFilter filter)
        {
            var row = new PageDataTableRowModel { Cells = new List<PageDataTableCellModel>() };

            // The Id is parsed with -1 as the fallback. The result decides both the Used value
            // below and whether deletion is offered.
            var isInUse = CheckStorageIsInUse(Utils.ParseInt(data.Id.ToString(), -1));
            // When a space is in use but reports no used size, ActuallyUsedInBytes is written into
            // the data object itself and shown in the Used column.
            if (isInUse && data.UsedSizeBytes <= 0)
            {
                data.UsedSizeBytes = data.ActuallyUsedInBytes;
            }

            var name = new DataTableHelper().AddRowCommand("EditStorageSpace", data.Id.ToString(),
                    x => x.WithText(data.Name, y => y.WithCssClass("a-like")))
                .Build();

            row.Cells.Add(name);

            // ServiceId is parsed with 0 as the fallback before its service name is looked up.
            var service = new DataTableHelper()
                .AddText(GetServiceName(Utils.ParseInt(data.ServiceId.ToString(), 0)))
                .Build();
            row.Cells.Add(service);

            // When S2D is enabled, each row has one more cell, placed between the service and the
            // allowed flag.
            if (EnterpriseStorageHelper.S2DEnabled())
            {
                var volumeName = new DataTableHelper()
                    .AddText(data.VolumeName)
                    .Build();
                row.Cells.Add(volumeName);
            }

            // The flag is inverted for display, so a disabled space shows "No".
            var allowInDCs = new DataTableHelper().AddText(data.IsDisabled ? "No" : "Yes").Build();
            row.Cells.Add(allowInDCs);

            var quota = new DataTableHelper()
                .AddText(ConvertBytesToGbText(data.FsrmQuotaSizeBytes))
                .Build();
            row.Cells.Add(quota);

            var used = new DataTableHelper()
                .AddText(ConvertBytesToGbText(data.UsedSizeBytes))
                .Build();
            row.Cells.Add(used);

            var freeSpace = new DataTableHelper().AddText(ConvertBytesToGbText(data.DiskFreeSpaceInBytes)).Build();
            row.Cells.Add(freeSpace);

            // The last cell holds the actually-used size and, for unused spaces only, a
            // right-aligned delete command.
            var actuallyUsed = new DataTableHelper().AddText(ConvertBytesToGbText(data.ActuallyUsedInBytes));
            if (!isInUse)
            {
                actuallyUsed.AddRowCommand("DeleteItem", data.Id.ToString(),
                    x => x.WithConfirmation("Confirming Deletion will result in the removing share if it was created for this Space.")
                        .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"), y => y.WithCssClass("pull-right"))
               );
            }
            row.Cells.Add(actuallyUsed.Build());

            return row;
        }

        protected bool CheckStorageIsInUse(int storageId)
        {
            // Both lookups always run. A space is in use if it has any folders or any virtual
            // machines.
            var spacesWitFolders = ES.Services.StorageSpaces.GetStorageSpaceFoldersByStorageSpaceId(storageId);
            var isInUse = spacesWitFolders.Any();

            var spacesWithVms = ES.Services.VPS2016.GetVirtualMachinesBySpaceId(storageId);
            isInUse = isInUse || spacesWithVms.Any();

            return isInUse;
        }

        private string GetServiceName(int serviceId)
        {
            // When no service info is found, the cell shows an empty name.
            var serviceInfo = ES.Services.Servers.GetServiceInfo(serviceId);

            if (serviceInfo != null)
            {
                return serviceInfo.ServiceName;
            }
            return string.Empty;
        }

        public string ConvertBytesToGbText(long size)
        {
            // Bytes are divided by 1073741824 (2^30) and rounded to two decimals. For example,
            // 1610612736 bytes gives "1.5 Gb", while zero or negative sizes give "0 Gb".
            var gbSize = size <= 0 ? 0 : Math.Round(Convert.ToDecimal(size) / 1073741824m, 2);
            return gbSize + " Gb";
        }
    }
}

/*
 * Lists the phone numbers assigned to a space as a paged grid. GetPackageIPAddresses asks
 * VirtualMachines2016Helper for one page of PhoneNumbers-pool addresses, then separately for the
 * matching total. Both calls use the same space, filter column and pattern. Map builds each row,
 * and which columns it contains depends on the roles of the effective and selected users held by
 * PanelSecurity.
 */
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.WebPortal.Providers.PhoneNumbers;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace TalleRex.Portal.Code.DataTableData
{
    public class PackagePhoneNumbersDataTable : PageControlDataTable
    {
        private readonly VirtualMachines2016Helper _helper;

        public PackagePhoneNumbersDataTable()
        {
            _helper = new VirtualMachines2016Helper();
        }

        public PageDataTableModel GetPackageIPAddresses(PackagePhoneNumbersFilter filter)
        {
            var userId = PanelSecurity.SelectedUserId;

            filter.PageSize = UserPageSize(filter.PageSize);

            // The search text is wrapped in % on both sides, so an empty query becomes "%%". The
            // count call below uses the identical pattern.
            PackageIPAddress[] list = _helper.GetPackageIPAddresses(
                filter.SpaceID,
                IPAddressPool.PhoneNumbers,
                filter.FilterColumn,
                $"%{filter.Query}%",
                filter.SortColumnWay,
                filter.PageSize.Value,
                filter.StartRowIndex);

            var count = _helper.GetPackageIPAddressesCount(filter.SpaceID, IPAddressPool.PhoneNumbers, filter.FilterColumn, $"%{filter.Query}%");

            var rows = list.Select(x => Map(x, filter)).ToList();

            return new PageDataTableModel(
                new PageDataTabelPagingModel()
                {
                    TotalItems = count,
                    Page = filter.Page,
                    PageSize = filter.PageSize.Value,
                }, rows);
        }

        private PageDataTableRowModel Map(PackageIPAddress address, PackagePhoneNumbersFilter filter)
        {
            // The two role checks decide the column set: isUser removes the checkbox column, and
            // isSelectedUser removes the space and owner columns.
            var isSelectedUser = PanelSecurity.SelectedUser.Role == UserRole.User;
            var isUser = PanelSecurity.EffectiveUser.Role == UserRole.User;

            var isCurrentUser = PanelSecurity.EffectiveUserId == PanelSecurity.SelectedUserId;
            var readonlyValue = true; 

            var row = new PageDataTableRowModel();
            row.Cells = new List<PageDataTableCellModel>();

            if (!isUser)
            {
                // A checkbox is editable only for an address with ItemId 0, and only when another
                // user is being viewed or the address belongs to a package other than the current
                // one. For example, an administrator viewing their own current space gets every
                // checkbox read-only.
                if (!isCurrentUser || (PanelSecurity.PackageId != address.PackageId))
                {
                    if (address.ItemId == 0)
                        readonlyValue = false;
                }
                var cellSelect = new DataTableHelper()
                    .AddInput("chkSelect", address.AddressID.ToString(), x => x
                        .WithInputType("checkbox")
                        .Readonly(readonlyValue))
                        .Build();
                row.Cells.Add(cellSelect);
            }

            var cellExternalIp = new DataTableHelper().AddText(address.ExternalIP ?? string.Empty).Build();
            row.Cells.Add(cellExternalIp);

            var cellItemName = new DataTableHelper()
                .AddLink(VirtualPathUtility.ToAbsolute(GetItemEditUrl(
                    address.ItemId.ToString(),
                    filter.Ctl,
                    filter.Pid,
                    filter.Mid)), x => x.WithText(address.ItemName ?? string.Empty)).Build();
            row.Cells.Add(cellItemName);

            // Space and owner columns are added only when the selected user is not a plain User,
            // so row width varies with the viewer's context.
            if (!isSelectedUser)
            {
                var cellSpaceName = new DataTableHelper().AddLink(
                    VirtualPathUtility.ToAbsolute(GetSpaceHomeUrl(address.PackageId.ToString(), filter.Ctl, filter.Pid, filter.Mid)), 
                    x => x.WithText(address.PackageName ?? string.Empty)).Build();
                row.Cells.Add(cellSpaceName);

                var cellUserName = new DataTableHelper().AddText(address.UserName ?? string.Empty).Build();
                row.Cells.Add(cellUserName);
            }

            return row;
        }

        /// <summary>
        /// The edit link is built against the current PanelSecurity.PackageId rather than the
        /// address's own package, with the item id appended as an extra "ItemID=" parameter.
        /// </summary>
        public string GetItemEditUrl(string itemID, string ctl, string pid, int mid)
        {
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(),
                ctl, pid, mid,
                "ItemID=" + itemID);
        }

        public string GetSpaceHomeUrl(string spaceId, string ctl, string pid, int mid)
        {
            return EditUrl("SpaceID", spaceId, ctl, pid, mid);
        }
    }
}

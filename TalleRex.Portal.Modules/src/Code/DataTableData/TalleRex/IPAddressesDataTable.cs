/*
 * Builds a paged grid of IP addresses. GetIPAddressesPaged fills in defaults on the filter, then
 * asks the helper for one page of addresses and, in a separate call, for the total count under the
 * same pool, server and column filter. Map turns each address into a fixed row of eleven cells.
 * The cells are a selection checkbox, an external IP, which is a link except for organization IPs,
 * and plain text or link cells for the other fields.
 */
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace TalleRex.Portal.Code.DataTableData.TalleRex
{
    public class IPAddressesDataTable : PageControlDataTable
    {
        private readonly IPAddressesHelper _helper;
        public IPAddressesDataTable()
        {
            _helper = new IPAddressesHelper();
        }

        public PageDataTableModel GetIPAddressesPaged(IPAddressesFilter filter)
        {
            // The page size is written back into the filter, so the fetch and the paging model
            // both use the same default.
            if (!filter.PageSize.HasValue)
            {
                filter.PageSize = UsersHelper.GetDisplayItemsPerPage();
            }

            // A missing server id is stored as 0 on the filter itself before both helper calls.
            filter.ServerId = filter.ServerId ?? 0;

            // The query is wrapped in % wildcards for a pattern match, so "10.0" becomes "%10.0%"
            // and a null query becomes "%%". StartRowIndex picks the page.
            IPAddressInfo[] results = _helper.GetIPAddressesPaged_GlobalGrid((IPAddressPool)filter.Pool, filter.ServerId.GetValueOrDefault(), filter.FilterColumn, "%" + filter.Query + "%", filter.SortColumnWay, filter.PageSize.Value, filter.StartRowIndex);
            // The count call gets the raw query, without the % wrapping used for the page fetch.
            var resultCount = _helper.GetIPAddressesPagedCount((IPAddressPool)filter.Pool, filter.ServerId.GetValueOrDefault(), filter.FilterColumn, filter.Query);

            var resultRows = results.Select(x => Map(x, filter)).ToList();

            return new PageDataTableModel(new PageDataTabelPagingModel { TotalItems = resultCount, Page = filter.Page, PageSize = filter.PageSize.Value }, resultRows);
        }

        private PageDataTableRowModel Map(IPAddressInfo model, IPAddressesFilter filter)
        {
            var rowModel = new PageDataTableRowModel();
            rowModel.Cells = new List<PageDataTableCellModel>();

            // The checkbox value is the AddressId. It is read-only whenever ItemId is nonzero, and
            // editable only when ItemId is 0.
            PageDataTableCellModel checkboxCell = new DataTableHelper()
                    .AddInput("chkSelect",
                        model.AddressId.ToString(),
                        x =>
                            x.Readonly(model.ItemId == 0 ? false : true)
                                .WithInputType("checkbox")
                                .WithCssClass("select-id")
                        )
                .Build();

            rowModel.Cells.Add(checkboxCell);

            PageDataTableCellModel externalIpCell;

            // Organization IPs are shown as plain text, and every other pool links to the edit_ip
            // page.
            if (model.Pool == IPAddressPool.OrganizationIP)
            {
                externalIpCell = new DataTableHelper()
                    .AddText(model.ExternalIP ?? string.Empty)
                    .Build();
            }
            else
            {
                // The return URL is escaped as one value so its own ?, & and = stay inside the
                // single ReturnUrl parameter. For a pool of 1 and page 2 it becomes
                // ~%2FDefault.aspx%3Fpid%3DIPAddresses%26PoolID%3D1%26Page%3D2, and the leading ~
                // is left unescaped.
                externalIpCell = new DataTableHelper()
                    .AddLink(
                        VirtualPathUtility.ToAbsolute(EditUrlStat(filter.Pid, "IPAddresses", "AddressID", model.AddressId.ToString(), "edit_ip",
                            $"ReturnUrl=~{Uri.EscapeDataString($"/Default.aspx?pid=IPAddresses&PoolID={filter.Pool}&Page={filter.Page}")}")),
                        x =>
                            x
                                .WithText(model.ExternalIP ?? string.Empty)
                        )
                    .Build();
            }
            rowModel.Cells.Add(externalIpCell);

            // Each text cell from here on replaces a null field with an empty string.
            PageDataTableCellModel internalIpCell = new DataTableHelper()
                .AddText(model.InternalIP ?? string.Empty)
                .Build();

            rowModel.Cells.Add(internalIpCell);

            PageDataTableCellModel gatewayCell = new DataTableHelper()
                .AddText(model.DefaultGateway ?? string.Empty)
                .Build();

            rowModel.Cells.Add(gatewayCell);

            PageDataTableCellModel serverCell = new DataTableHelper()
                .AddText(model.ServerName ?? string.Empty)
                .Build();

            rowModel.Cells.Add(serverCell);

            PageDataTableCellModel userCell = new DataTableHelper()
                .AddText(model.Username ?? string.Empty)
                .Build();

            rowModel.Cells.Add(userCell);

            // The package link is built from PackageId whatever its value, and only the text falls
            // back to empty.
            PageDataTableCellModel purchasedPackageCell = new DataTableHelper()
                .AddLink(
                    VirtualPathUtility.ToAbsolute(PortalUtils.GetSpaceHomePageUrl(model.PackageId)),
                    x =>
                        x
                            .WithText(model.PackageName ?? string.Empty)
                )
                .Build();

            rowModel.Cells.Add(purchasedPackageCell);

            PageDataTableCellModel serviceCell = new DataTableHelper()
                .AddText(model.ItemName ?? string.Empty)
                .Build();

            rowModel.Cells.Add(serviceCell);

            PageDataTableCellModel locationCell = new DataTableHelper()
               .AddText(model.LocationName ?? string.Empty)
               .Build();

            rowModel.Cells.Add(locationCell);

            PageDataTableCellModel commentCell = new DataTableHelper()
                .AddText(model.Comments ?? string.Empty)
                .Build();

            rowModel.Cells.Add(commentCell);

            return rowModel;
        }
    }
}

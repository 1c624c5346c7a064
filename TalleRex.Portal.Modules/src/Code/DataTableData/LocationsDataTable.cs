/*
 * Lists the organization locations of the current item as a data table. Each row has a link to the
 * location's edit page, then address, city, state and phone number as text. A delete command is
 * added only for locations whose id is positive. The class inherits PageControlDataTable, and
 * GetListEditUrl uses its EditUrl to build the link, while labels come from the shared
 * localization set.
 */
using System.Collections.Generic;
using System.Web;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.WebPortal.Code;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal.Code.DataTableHelpers;

namespace TalleRex.Portal.Code.DataTableData
{
    public class LocationsDataTable : PageControlDataTable
    {
        public global::TalleRex.WebPortal.Models.PageDataTableModel GetOrganizationLocations(LocationsFilter filter)
        {
            // The whole list is fetched at once; the filter supplies only the page number and the
            // link parameters.
            var data = ES.Services.Organizations.GetOrganizationLocations(PanelRequest.ItemID);

            var count = data == null ? 0 : data.Length;

            var rows = Map(data, filter);

            // Page comes from the filter, but PageSize equals the total count, so the full list is
            // sent as one page.
            return new global::TalleRex.WebPortal.Models.PageDataTableModel(new PageDataTabelPagingModel
            {
                TotalItems = count,
                Page = filter.Page,
                PageSize = count
            },
            rows);
        }

        private IEnumerable<PageDataTableRowModel> Map(global::TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationLocation[] table, LocationsFilter filter)
        {
            var list = new List<PageDataTableRowModel>();

            // A null array gives an empty list, which matches the zero count.
            if (table == null) return list;

            foreach (var tableRow in table)
            {
                var row = new global::TalleRex.WebPortal.Models.PageDataTableRowModel();

                // The app-relative edit URL is made absolute with VirtualPathUtility. A null
                // location name falls back to the shared localized default name.
                var account = new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(GetListEditUrl(tableRow.Id.ToString(), filter.Pid, filter.Mid)),
                    x => x.WithText(tableRow.LocationName ?? GetSharedLocalizedString("OrganizationLocationDefault"))).Build();
                // Null text fields are rendered as empty strings rather than being skipped, which
                // keeps the cell positions fixed.
                var email = new DataTableHelper().AddText(tableRow.Address ?? string.Empty, lineBreak: true).Build();

                var displayName = new DataTableHelper().AddText(tableRow.City ?? string.Empty, lineBreak: true).Build();

                var upn = new DataTableHelper().AddText(tableRow.State ?? string.Empty, lineBreak: true).Build();
                var primaryEmail = new DataTableHelper().AddText(tableRow.PhoneNumber ?? string.Empty, lineBreak: true).Build();

                var deleteTooltip = GetSharedLocalizedString("cmdDelete.ToolTip");

                var delete = new DataTableHelper().AddRowCommand("DeleteItem", tableRow.Id.ToString(),
                                    x => x.WithConfirmation("Remove this item?")
                                    .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))
                                    .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdDelete.ToolTip", "exchangeserver", "locations"))).Build();

                row.Cells.Add(account);
                row.Cells.Add(email);
                row.Cells.Add(displayName);
                row.Cells.Add(upn);
                row.Cells.Add(primaryEmail);
                // Rows with an id of zero or less get no delete cell, so they carry one cell fewer
                // than the other rows.
                if (tableRow.Id > 0)
                    row.Cells.Add(delete);

                list.Add(row);
            }

            return list;
        }

        public LocationsDataTable()
        {
        }

        /// <summary>
        /// Keys are looked up in the shared "TalleRex" resource set.
        /// </summary>
        public string GetSharedLocalizedString(string resourceKey)
        {
            // unified localization strings
            return PortalUtils.GetSharedLocalizedString("TalleRex", resourceKey);
        }

        public string GetListEditUrl(string accountId, string pid, int mid)
        {
            // The link targets the "locations_details" control in the current package. The account
            // and item ids are added as query parts; for example, id 5 and item 12 give
            // "AccountID=5" and "ItemID=12".
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(), "locations_details", pid, mid, "AccountID=" + accountId, "ItemID=" + PanelRequest.ItemID.ToString());
        }
    }
}

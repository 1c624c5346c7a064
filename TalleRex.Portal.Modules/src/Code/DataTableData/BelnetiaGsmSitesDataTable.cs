/*
 * Builds the paged table of licensed sites. GetBelnetiaGsmSitesPaged normalizes the page size,
 * fetches one page of sites from the Belnetia service, and maps each site to a row of eight cells
 * through Map. If any returned site has a negative NoContact value, it attaches an error message
 * box but still returns the rows. Row commands carry the site id under the public command names,
 * and only administrators receive the detach command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;

namespace TalleRex.Portal.Code.DataTableData
{
    /// <summary>
    /// Representation of Belnetia licenced Sites data.
    /// </summary>
    public class BelnetiaGsmSitesDataTable : PageControlDataTable
    {
        /// <summary>
        /// Command names carried by the row commands built in Map. They are public so other code
        /// can match the same strings.
        /// </summary>
        public const string DetachCommandName = "DetachItem";
        public const string DeacticateCommandName = "DeactivateItem";

        public PageDataTableModel GetBelnetiaGsmSitesPaged(SortedPageDataTableFilter filter)
        {
            filter.PageSize = UserPageSize(filter.PageSize);
            var items = ES.Services.Belnetia.GetBelnetiaGSMSites(
                        filter.SpaceID, filter.FilterColumn, filter.Query, filter.SortColumnWay, filter.StartRowIndex, filter.PageSize.Value).Items.ToArray();
            var resultItems = items.Select(x => Map(x, filter)).ToList();
            // TotalItems is the number of sites returned by this call, while Page and PageSize
            // come from the filter.
            var model = new PageDataTableModel(new PageDataTabelPagingModel() { TotalItems = items.Length, Page = filter.Page, PageSize = filter.PageSize.Value }, resultItems);
            model.ColumnConfigurations.Add(new PageDataTableColumnConfiguration() { ColumnName = "Delete", Visible = true });

            // A negative NoContact on any site is shown as the shared agents-error message above
            // the rows. The same value also turns that site's cell red in Map.
            if (items.Any(s => s.NoContact < 0))
            {
                var errorString = PortalUtils.GetSharedLocalizedString("TalleRex", "Belnetia_ErrorOnGettingAgents");
                model.MessageBox = new MessageBox { Description = errorString, Type = global::TalleRex.WebPortal.Models.MessageBoxType.Error };
            }

            return model;
        }

        /// <summary>
        /// Cells in order: site link, devices allowed, seats used, account key code, no-contact
        /// days, infected image, detach, deactivate.
        /// </summary>
        private PageDataTableRowModel Map(global::TalleRex.Providers.Belnetia.GsmSite site, SortedPageDataTableFilter filter)
        {
            var row = new PageDataTableRowModel()
            {
                Cells = new List<PageDataTableCellModel>()
            };

            //Site name cell.
            var cell1 = new DataTableHelper()
                        .AddLink(VirtualPathUtility.ToAbsolute(this.GetSiteEditUrl( site.SiteId, filter)),
                                      x => x.WithText(site.SiteName))
                        .Build();
            row.Cells.Add(cell1);

            //Devices allowed cell.
            var cell2 = new DataTableHelper()
                        .AddText(site.DevicesAllowed.ToString(), isEncoded: true)
                        .Build();
            row.Cells.Add(cell2);

            //Total active endpoints cell.
            var seatsUsed = site.TotalActiveEndpoints;
            // Seats used is highlighted when TotalActiveEndpoints exceeds DevicesAllowed. For
            // example, 12 used against 10 allowed is red, while 10 against 10 is not.
            Action<DataTableTooltipConfigurationBulder> seatsUsedCellAction = x => x
                .WithCssClass(seatsUsed > site.DevicesAllowed
                        ? "red-font"
                        : "");
            var cell3 = new DataTableHelper()
                        .AddText(seatsUsed.ToString(),
                        seatsUsedCellAction, isEncoded: true)
                        .Build();
            row.Cells.Add(cell3);


            //Account Key Code.
            var cell4 = new DataTableHelper()
                        .AddText(site.AccountKeyCode, isEncoded: true)
                        .Build();
            row.Cells.Add(cell4);

            //Last seen(no contact days) cell.
            Action<DataTableTooltipConfigurationBulder> lastContactCellAction = x => x
                .WithCssClass(site.NoContact < 0 ? "red-font" : "");
            // A negative NoContact displays as "0" in red, so -1 shows a red "0" and 5 shows a
            // plain "5".
            var cell5 = new DataTableHelper()
                        .AddText(site.NoContact > -1 ? site.NoContact.ToString() : "0",
                        lastContactCellAction, isEncoded: true)
                        .Build();
            row.Cells.Add(cell5);

            //Infected cell.
            var noImage = OrganizationUsersHelper.GetThemedImage("Exchange/blank16.gif");
            DataTableHelper cell6 = new DataTableHelper();
            if (site.Infect)
            {
                cell6.AddImage(OrganizationUsersHelper.GetThemedImage("infection_16.png"), x => x.WithAlt("Infected").WithTooltip("Infected").WithCssClass("small-image"));
            }
            else
            {
                cell6.AddImage(noImage, x => x.WithCssClass("small-image"));
            }
            
            row.Cells.Add(cell6.Build());

            //Detach link cell.
            var detachText = PortalUtils.GetSharedLocalizedString("TalleRex", "Belnetia_DetachLinkText");
            DataTableHelper delteCell = new DataTableHelper();
            // Only users whose role is Administrator get the detach command, with the site id as
            // its argument. Other users see the blank image.
            if (PanelSecurity.LoggedUser.Role == UserRole.Administrator)
            {
                delteCell.AddRowCommand(DetachCommandName, site.SiteId, x => x.WithConfirmation("Are you sure you want to Detach selected site?").WithText(detachText));
            }
            else
            {
                delteCell.AddImage(noImage, x => x.WithCssClass("small-image"));
            }

            row.Cells.Add(delteCell.Build());

            //Deactivate command cell.
            var cell8 = new DataTableHelper()
                        .AddRowCommand(DeacticateCommandName, site.SiteId, x => x.WithConfirmation("Are you sure you want to deactivate selected site?")
                                                                                            .WithImage(OrganizationUsersHelper.GetThemedImage(@"Exchange/delete.gif"))
                                                                            ).Build();
            // Every site gets the deactivate command, whatever the role, with SiteId as its
            // argument and a confirmation prompt.
            row.Cells.Add(cell8);

            return row;
        }

        /// <summary>
        /// Builds the edit link from the current PanelSecurity.PackageId, the filter's Pid and Mid,
        /// and RecordID. Map makes it absolute.
        /// </summary>
        public string GetSiteEditUrl(string itemId, SortedPageDataTableFilter filter)
        {
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(),
                                    "belnetia_edit_site", filter.Pid, filter.Mid, $"RecordID={itemId}");
        }
    }
}

/*
 * Builds the paged agents table for one site. GetBelnetiaAgentsPaged normalizes the page size,
 * asks the Belnetia service for one page of agents, and turns each agent into a row through Map.
 * It then adds a visible "Delete" column setting. When the service returns null, the method
 * returns an empty table carrying a localized error message instead. Map adds eight cells to every
 * row in a fixed order, and uses empty placeholder cells for deactivated agents so that columns
 * stay aligned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Providers.Belnetia;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.Portal.Code.DataTableData
{
    /// <summary>
    /// Belnetia licenced agents data for organizations.
    /// </summary>
    public class BelnetiaAgentsDataTable : PageControlDataTable
    {
        /// <summary>
        /// Static localized Yes/No strings, resolved once when the type is first initialized and
        /// then shared by every instance and call.
        /// </summary>
        private static string yesText = PortalUtils.GetSharedLocalizedString("TalleRex", "YesNo.True");
        private static string noText = PortalUtils.GetSharedLocalizedString("TalleRex", "YesNo.False");
        /// <summary>
        /// Whole-day threshold for the Last seen highlight used in Map.
        /// </summary>
        private int noContactDays = 3;

        public PageDataTableModel GetBelnetiaAgentsPaged(BelnetiaAgentsFilter filter)
        {
            // UserPageSize replaces the requested page size, and the result is read with .Value in
            // the service call below.
            filter.PageSize = UserPageSize(filter.PageSize);
            // StartRowIndex and PageSize select the page window, and ShowNoContact and
            // ShowDeactivated are passed through as filter flags.
            AgentsList agentList = ES.Services.Belnetia.GetBelnetiaAgentsBySite(
                        filter.SpaceID, filter.GSMSiteId, filter.FilterColumn, filter.Query, filter.SortColumnWay, filter.StartRowIndex, filter.PageSize.Value, filter.ShowNoContact, filter.ShowDeactivated);

            // A null result is turned into an error table rather than left to throw on
            // agentList.Agents below.
            if (agentList == null)
            {
                return GetTableWithError("Belnetia_ErrorOnGettingAgents");
            }

            var items = agentList.Agents.Select(x => Map(x, filter)).ToList();
            // Paging values come from the service response, not from the filter.
            var model = new PageDataTableModel(new PageDataTabelPagingModel() { TotalItems = agentList.TotalAvailable, Page = agentList.PageNr, PageSize = agentList.PageSize }, items);
            model.ColumnConfigurations.Add(new PageDataTableColumnConfiguration() { ColumnName = "Delete", Visible = true});

            return model;
        }

        /// <summary>
        /// Row cells in order: selector, host name link, version, last seen, infected now, last
        /// infected, deactivated, row command. Each branch adds exactly one cell, so every row has
        /// eight cells.
        /// </summary>
        private PageDataTableRowModel Map(Agent agent, BelnetiaAgentsFilter filter)
        {
            var row = new PageDataTableRowModel()
            {
                Cells = new List<PageDataTableCellModel>()
            };

            // Only active agents get an unchecked "SelectedAgentId" checkbox whose value is the
            // EndpointId. Deactivated agents get an empty text cell in its place.
            if (!agent.Deactivated)
            {
                //Check that cell.
                PageDataTableCellModel inputCell = new DataTableHelper()
                            .AddInput("SelectedAgentId", agent.EndpointId, x => x.WithInputType("checkbox")
                                                                                 .IsChecked(false)).Build();
                row.Cells.Add(inputCell);
            }
            else
            {
                PageDataTableCellModel cell = new DataTableHelper()
                            .AddText("", isEncoded: true).Build();
                row.Cells.Add(cell);
            }

            //Host name cell.
            var cell1 = new DataTableHelper()
                        .AddLink(VirtualPathUtility.ToAbsolute(this.GetAgentDetailsUrl(agent.EndpointId, filter)),
                                    x => x.WithText(agent.HostName))
                        .Build();
            // The host name links to the detail page from GetAgentDetailsUrl, turned into an
            // absolute path by VirtualPathUtility.ToAbsolute.
            row.Cells.Add(cell1);

            //Agent version cell.
            var cell2 = new DataTableHelper()
                        .AddText(agent.AgentVersion, isEncoded: true)
                        .Build();
            row.Cells.Add(cell2);

            //Last seen cell.
            Action<DataTableTooltipConfigurationBulder> cellAction = x => x
                .WithCssClass(agent.LastSeen.HasValue
                            && (DateTime.Now - agent.LastSeen.Value).Days > noContactDays
                        ? "red-font"
                        : "");
            // The red-font class applies when LastSeen has a value and the whole-day part of
            // DateTime.Now minus LastSeen exceeds noContactDays. With a threshold of 3, a gap of 3
            // days 23 hours gives Days = 3 and no highlight, while 4 days gives red. A missing
            // LastSeen shows as empty text.
            var cell3 = new DataTableHelper()
                        .AddText(agent.LastSeen.HasValue ? agent.LastSeen.ToString() : string.Empty,
                        cellAction, isEncoded: true)
                        .Build();
            row.Cells.Add(cell3);

            //Infected now cell.
            var cell4 = new DataTableHelper()
                        .AddText(agent.InfectedNow ? yesText : noText, isEncoded: true)
                        .Build();
            row.Cells.Add(cell4);

            //Last infected cell.
            var cell5 = new DataTableHelper()
                        .AddText(agent.LastInfected.HasValue ? agent.LastInfected.Value.ToString() : string.Empty, isEncoded: true)
                        .Build();
            row.Cells.Add(cell5);

            //Deactivated cell.
            var cell6 = new DataTableHelper()
                        .AddText(agent.Deactivated ? yesText : noText, isEncoded: true)
                        .Build();
            row.Cells.Add(cell6);

            // Active agents get a "DeleteItem" command whose argument is "EndpointId;GSMSiteId",
            // shown with a delete image and a confirmation prompt. Deactivated agents get an empty
            // cell instead.
            if (!agent.Deactivated)
            {
                PageDataTableCellModel cell7 = new DataTableHelper()
                            .AddRowCommand("DeleteItem", agent.EndpointId + ";" + filter.GSMSiteId, x => x.WithConfirmation("Are you sure you want to deactivate the agent?")
                                                                                                         .WithImage(OrganizationUsersHelper.GetThemedImage(@"Exchange/delete.gif"))
                                ).Build();
                row.Cells.Add(cell7);
            }
            else
            {
                PageDataTableCellModel cell7 = new DataTableHelper()
                            .AddText("", isEncoded: true).Build();
                row.Cells.Add(cell7);
            }

            return row;
        }

        /// <summary>
        /// Builds the agent detail link from the current PanelSecurity.PackageId, the filter's Pid
        /// and Mid, and RecordID and SiteID query pairs. Map converts the result to an absolute
        /// path.
        /// </summary>
        public string GetAgentDetailsUrl(string itemId, BelnetiaAgentsFilter filter)
        {
            return this.EditUrl("SpaceID", PanelSecurity.PackageId.ToString(), 
                                "belnetia_agent_detail", filter.Pid, filter.Mid, $"RecordID={itemId}", $"SiteID={filter.GSMSiteId}");
        }

        /// <summary>
        /// Returns a table with zero totals, no rows and an error message box whose text is the
        /// shared localized string for errorResourceKey.
        /// </summary>
        private static PageDataTableModel GetTableWithError(string errorResourceKey)
        {
            var resultModel = new PageDataTableModel(new PageDataTabelPagingModel() { TotalItems = 0, Page = 0, PageSize = 0 }, new PageDataTableRowModel[0]);

            var errorString = PortalUtils.GetSharedLocalizedString("TalleRex", errorResourceKey);
            resultModel.MessageBox = new MessageBox { Description = errorString, Type = global::TalleRex.WebPortal.Models.MessageBoxType.Error };

            return resultModel;
        }
    }
}

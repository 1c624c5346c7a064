/*
 * Lists Windows agent settings records in a paged data table and routes the add, copy, delete and
 * reset actions on them. The table fetches its rows through a handler that calls
 * GetWinAgentSettingsDataSource, which filters the rows and renders each one as an edit link, a
 * type label and command icons. GetEditUrl picks the edit page. Add and copy both open that page
 * with Id 0, and copy also passes the source record. Reset and delete call the service and report
 * the outcome in messageBox.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public partial class WinAgentSettings : UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The table loads its rows in a separate request to the handler, so the page's ItemID
            // and SpaceID go into the query string to carry the same context there.
            tableSettings.ApiUrl = "DataTableHandler.ashx?callMethod=WinAgent.Settings.GetWinAgentSettingsDataSource&ItemID=" + PanelRequest.ItemID + "&SpaceID=" + PanelRequest.SpaceID;
        }

        public static PageDataTableModel GetWinAgentSettingsDataSource(HttpContext arg)
        {
            var filter =
                PageDataTableFilter.Bind<SortedPageDataTableFilter>(arg);

            filter = filter.RestorePageSize<SortedPageDataTableFilter>();
            // A zero ID means no context and becomes null. A null itemId lets every type-2 row
            // show the delete command, and it makes GetEditUrl choose the policy settings page.
            int? itemId = PanelRequest.ItemID == 0 ? (int?)null : PanelRequest.ItemID;
            int? spaceId = PanelRequest.SpaceID == 0 ? (int?)null : PanelRequest.SpaceID;
            // The last argument is the row filter. A row passes when the query is empty or its
            // Name contains the query, ignoring case, so the query "pol" keeps "Default Policy".
            return SortedPageDataTableFilterHelper.Apply(ES.Services.WindowsAgent.GetWinAgentSettingsDataSource(itemId),
                filter,
                o => new PageDataTableRowModel
                {
                    Cells = new List<PageDataTableCellModel>
                    {
                        new DataTableHelper()
                            .AddLink(GetEditUrl((int)o["Id"],itemId,spaceId), conf =>
                            {
                                conf.WithText(o["Name"].ToString());
                            }).Build(),
                            new DataTableHelper()
                                .AddText(((WinAgentSettingsType)((int)o["Type"])).ToString(),null,true)
                                .Build(),

                        new DataTableHelper()
                            .AddRowCommand("CopyItem", o["Id"].ToString(), x =>
                            {
                                // Copy is offered on every row. Delete appears only on type-2 rows
                                // that either have no item context or whose ItemId equals itemId;
                                // a DBNull ItemId fails that test. Reset appears on every type
                                // except 99.
                                x.WithImage(
                                    OrganizationUsersHelper.GetThemedImage("FileOperations/copy_16.png"),
                                    img => img.WithAlt("Copy").WithTooltip("Copy"));
                            })
                            .AddIf((int)o["Type"] == 2 && (!itemId.HasValue || o["ItemId"] != DBNull.Value &&
                                   (int)o["ItemId"] == itemId.Value), helper => helper.AddRowCommand("DeleteItem", o["Id"].ToString(),
                                x =>
                                {
                                    x.WithConfirmation(string.Format("Are you sure you want to delete selected record \"{0}\"?",
                                            o["Name"]))
                                        .WithImage(
                                            OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"),
                                            img => img.WithAlt("Delete").WithTooltip("Delete"));
                                }))
                            .AddIf((int)o["Type"] != 99, helper => helper.AddRowCommand("ResetItem", o["Id"].ToString(),
                                x =>
                                {
                                    x.WithConfirmation(string.Format("Are you sure you want to reset selected record \"{0}\" to default?",
                                            o["Name"]))
                                        .WithImage(
                                            OrganizationUsersHelper.GetThemedImage("FileOperations/clean_document_16.png"),
                                            img => img.WithAlt("Reset to Default").WithTooltip("Reset to Default"));
                                }))
                            .Build(),
                    }
                }, o => string.IsNullOrEmpty(filter.Query) || o["Name"].ToString().IndexOf(filter.Query, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Id 0 opens the page for a new record. itemId &gt; 0 is false for null, so a missing item
        /// context falls through to the policy page. There the returnurl is escaped so that its own
        /// query survives as one parameter. A null copyFromId still adds "CopyFromId=" with an
        /// empty value.
        /// </summary>
        public static string GetEditUrl(int id, int? itemId, int? spaceId, int? copyFromId = null)
        {
            if (itemId > 0)
            {

                return
                  PortalControlBase.EditUrlStat("SpaceExchangeServer", "ExchangeServer", "Id", id.ToString(),
                      "devices_settings_edit", "ItemID=" + itemId, "SpaceID=" + spaceId, "CopyFromId=" + copyFromId).Replace("~/", "");
            }
            string returnurl = PortalControlBase.EditUrlStat("UserAccountPolicySettings", "UserAccountPolicySettings", "Id", id.ToString(), "edit_settings", "SettingName=WindowsAgentPolicy", "SettingsControl=SettingsWindowsAgentPolicy").Replace("~/", "");
            return
                PortalControlBase.EditUrlStat("UserAccountPolicySettings", "UserAccountPolicySettings", "Id", id.ToString(),
                    "edit_settings", "SettingName=WindowsAgentPolicy", "SettingsControl=SettingsWindowsAgentPolicyEdit", "returnurl=" +Uri.EscapeDataString(returnurl), "CopyFromId=" + copyFromId).Replace("~/", "");
        }

        protected void btnAddItem_Click(object sender, EventArgs e)
        {
            Response.Redirect(GetEditUrl(0, PanelRequest.ItemID, PanelRequest.SpaceID));
        }

        protected void tableSettings_OnRowCommand(object s, CommandEventArgs e)
        {
            if (e.CommandName == "ResetItem")
            {
                try
                {
                    // PanelRequest.ItemID is passed unchanged, so it is 0 rather than null when
                    // there is no item. The argument is the row Id set by the data source.
                    ES.Services.WindowsAgent.ResetWinAgentSettings(PanelRequest.ItemID, int.Parse(e.CommandArgument.ToString()));
                    messageBox.ShowSuccessMessage("REQUEST_COMPLETE");
                }
                catch (Exception exception)
                {
                    messageBox.ShowErrorMessage("REQUEST_COMPLETE", exception);
                }
            }
            if (e.CommandName == "DeleteItem")
            {
                try
                {
                    ES.Services.WindowsAgent.DeleteWinAgentSettings(int.Parse(e.CommandArgument.ToString()));
                    messageBox.ShowSuccessMessage("REQUEST_COMPLETE");
                }
                catch (Exception exception)
                {
                    messageBox.ShowErrorMessage("REQUEST_COMPLETE", exception);
                }
            }
            else if (e.CommandName == "CopyItem")
            {
                // Copy makes no service call; it opens a new-record edit page with the clicked
                // row's Id as CopyFromId.
                Response.Redirect(GetEditUrl(0, PanelRequest.ItemID, PanelRequest.SpaceID, int.Parse(e.CommandArgument.ToString())));
            }
        }
    }
}

/*
 * Imports Office 365 groups into the organization given by PanelRequest.ItemID. Page_Load shows
 * the location panel per the selector and, only when the organization has O365 settings with a
 * TenantId, binds the group grid on a postback whose event argument is "import_groups_from_aad";
 * without a tenant the import button is hidden. btnModalImportGroups_Click turns the checked rows
 * into ExchangeAccount objects, sends them with the selected location to ImportO365Groups and
 * reports the result through ImportFinished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.UserControls;
using TalleRex.Portal.SkinControls;
using TalleRex.Providers.HostedSolution;
using TalleRex.WebPortal.Helpers;

namespace TalleRex.Portal.ExchangeServer.UserControls.Office365
{
    public partial class O365GroupsImport: TalleRexControlBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            locationPanel.Visible = locationSelector.IsLocationAllowed;

            var settings = ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID);
            // Both the settings object and its TenantId must be non-null; an empty TenantId still
            // counts as a tenant.
            var hasTenant = (settings != null) && (settings.TenantId != null);
            if (hasTenant)
            {
                // The grid is bound only for this postback argument, so on the later import click
                // its rows come from posted state rather than a fresh query.
                if (Request["__EVENTARGUMENT"] == "import_groups_from_aad")
                {
                    BindGroupsList();

                    return;
                }
            }
            else
                btImportFromAAD.Visible = false;
        }

        #region Office 365 Group Members Import

        private void BindGroupsList()
        {
            var groups = ES.Services.MicrosoftOnline.GetO365GroupsForImport(PanelRequest.ItemID);
            gvO365GroupsImport.DataSource = groups;
            gvO365GroupsImport.DataBind();
        }
       
        protected void btnModalImportGroups_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            // Only checked rows are collected; an empty selection raises a warning and skips the
            // service call.
            var groups = GetGridViewAccounts(SelectedState.Selected);
            if (!groups.Any())
            {
                ImportFinished?.Invoke(this, new MessageEventArgs
                {
                    Message = $"No one group was selected.",
                    Type = MessageBoxType.Warning
                });
                return;
            }

            // The selector's location id is sent even when the location panel is hidden.
            var availableAccounts = ES.Services.MicrosoftOnline.ImportO365Groups(PanelRequest.ItemID, groups.ToArray(), locationSelector.LocationIdInt);

            // On failure Value is used as the key for the localized message; the returned box type
            // is ignored and Error is always reported.
            if (!availableAccounts.IsSuccess)
            {
                var messageBoxType = default(WebPortal.Models.MessageBoxType);
                var message = PortalUtils.GetSharedLocalizedString("TalleRex", availableAccounts.Value, ref messageBoxType);

                ImportFinished?.Invoke(this, new MessageEventArgs
                {
                    Message = message,
                    Type = MessageBoxType.Error
                });

                return;
            }

            ImportFinished?.Invoke(this, new MessageEventArgs
            {
                Message = "MOS_IMPORT_O365_GROUPS",
                Type = MessageBoxType.Information
            });

        }

        /// <summary>
        /// Builds the accounts from the grid alone, with no service call, so each carries only
        /// AccountName from the data key and DisplayName from the row.
        /// </summary>
        private List<ExchangeAccount> GetGridViewAccounts(SelectedState state)
        {
            var result = new List<ExchangeAccount>();
            for (var i = 0; i < gvO365GroupsImport.Rows.Count; i++)
            {
                var row = gvO365GroupsImport.Rows[i];
                CheckBox chkSelect = (CheckBox)row.FindControl("chkSelect");

                if (chkSelect != null)
                {
                    // Every row with a chkSelect must also contain a litDisplayName Literal, since
                    // the cast and Text read assume it is there.
                    ExchangeAccount account = new ExchangeAccount
                    {
                        AccountName = (string)gvO365GroupsImport.DataKeys[i][0],
                        DisplayName = ((Literal)row.FindControl("litDisplayName")).Text
                    };

                    //Importing only selected or unselected depends on "SelectState"
                    if (state == SelectedState.All
                        || (state == SelectedState.Selected && chkSelect.Checked)
                        || (state == SelectedState.Unselected && !chkSelect.Checked))
                    {
                        result.Add(account);
                    }
                }
            }

            return result;
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// Raised once per outcome after validation passes, with Warning, Error or Information as
        /// its type.
        /// </summary>
        public event MessageEventHandler ImportFinished;

        #endregion

    }
}

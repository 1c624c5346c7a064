/*
 * Edits the send connector behind a journaling account: its list of smart hosts and its maximum
 * message size. The host list lives in the gvEmails grid and is rebuilt from the grid's data keys
 * whenever something is saved. Each add, delete or save sends the whole list to SetSendConnector.
 * The size is shown in megabytes, stored in bytes, and -1 means unlimited. An inline ToggleQuota
 * script, attached in OnPreRender, shows or hides the size box when the unlimited checkbox is
 * clicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.WebPortal;
using System.Security.Policy;
using System.Security.Cryptography.X509Certificates;
using TalleRex.Providers.HostedSolution;
using TalleRex.Portal;
using TalleRex.EnterpriseServer;
namespace TalleRex.Portal.ExchangeServer
{
    public partial class ExchangeJournalSettings : TalleRexModuleBase
    {
        /// <summary>
        /// Set to true only by a successful SaveMaxMessageSize call and read by btnExit_Click. It
        /// is a plain field, so it starts false on every request.
        /// </summary>
        private bool settingsSaved;

        #region agModel
        /// <summary>
        /// Wraps a single value in an Item property so a grid can bind to it by name.
        /// </summary>
        public class agModel<T>
        {
            public agModel(T item)
            {
                this.Item = item;
            }

            public T Item { get; set; }
        }
        #endregion

        #region Page Load
        protected void Page_Load(object sender, EventArgs e)
        {
            // Registered on every request, postbacks included, because the onclick handler set in
            // OnPreRender calls ToggleQuota on each render.
            WriteScriptBlock();
            if (!IsPostBack)
                BindSendConnector();
        }

        private void BindSendConnector()
        {

            try
            {
                // A missing connector is treated as having no smart hosts and leaves the size
                // controls untouched.
                ExchangeSendConnector connector = ES.Services.ExchangeServer.GetSendConnector(PanelRequest.ItemID, PanelRequest.AccountID);
                string[] smartHosts = new string[0];
                if (connector != null)
                    smartHosts = connector.SmartHosts;
                // Each host string is wrapped in agModel, and the grid's data keys are what
                // GetSmartHosts later reads back.
                gvEmails.DataSource = smartHosts.Select(sh => new agModel<string>(sh));
                gvEmails.DataBind();
                lblTotal.Text = smartHosts.Length.ToString();

                this.litDisplayName.Text = ES.Services.ExchangeServer.GetAccount(PanelRequest.ItemID, PanelRequest.AccountID).DisplayName;

                // With exactly one host, delete is disabled. Only the add handler re-enables the
                // button; the else branch just clears the tooltip.
                if (gvEmails.Rows.Count == 1)
                {
                    this.btnDeleteAddresses.Enabled = false;
                    this.btnDeleteAddresses.ToolTip = "Please select not last Send Connector";
                }
                else 
                {
                    this.btnDeleteAddresses.ToolTip = "";
                }
                if (connector != null)
                {
                    // The size is stored in bytes. For example, 10485760 is shown as "10". Integer
                    // division drops fractions, so 1.5 MB shows as "1", and a stored value of 0 or
                    // -1 shows as "0".
                    chkMaxMessageSizeUnlimited.Checked = connector.MaxMessageSize == -1;
                    txtMaxMessageSize.Text = (connector.MaxMessageSize <= 0 ? "0" : (connector.MaxMessageSize / (1024 * 1024)).ToString());
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_JOURNALING_GET", ex);
            }
        }


        #endregion
        #region SmartHost
        protected void btnAddSmtp_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
                return;

            btnDeleteAddresses.Enabled = true;
            try
            {
                // Takes the host list as last bound to the grid rather than reading it again from
                // the server, then appends the typed host.
                List<string> newSmartHosts = GetSmartHosts();
                newSmartHosts.Add(smartHost.Text);
                // The current size is read from the server rather than the textbox, so an unsaved
                // size edit is not applied by adding a host.
                int result = ES.Services.ExchangeServer.SetSendConnector(PanelRequest.ItemID, PanelRequest.AccountID, newSmartHosts.ToArray(), GetCurrentMaxMessageSize());

                if (result < 0)
                {
                    messageBox.ShowResultMessage(result);
                    return;
                }

                BindSendConnector();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_JOURNALING_ADD_SMARTHOST", ex);
            }
            // A negative result returns before this line and keeps the typed host; a success or an
            // exception clears the box.
            smartHost.Text = "";
        }
        protected void btnDeleteAddresses_Click(object sender, EventArgs e)
        {
            List<string> newSmartHosts = new List<string>();
            // Keeps every unchecked row. Data keys are indexed like rows, so index i gives that
            // row's host.
            for (int i = 0; i < gvEmails.Rows.Count; ++i)
                if (!((CheckBox)gvEmails.Rows[i].FindControl("chkSelect")).Checked)
                    newSmartHosts.Add(gvEmails.DataKeys[i].Value.ToString());

            // Equal counts mean no checkbox was ticked.
            if (newSmartHosts.Count == gvEmails.Rows.Count)
            {
                messageBox.ShowWarningMessage("JOURNALING_SELECT_SMARTHOSTS_TO_DELETE");
            }
            // An empty list means every host was ticked; the connector is never sent without at
            // least one smart host.
            if (newSmartHosts.Count == 0)
            {
                messageBox.ShowErrorMessage("EXCHANGE_JOURNALING_PLEASE_ADD_SMARTHOST");
                return;
            }
            try
            {
                int result = ES.Services.ExchangeServer.SetSendConnector(PanelRequest.ItemID, PanelRequest.AccountID, newSmartHosts.ToArray(), GetCurrentMaxMessageSize());

                if (result < 0)
                {
                    messageBox.ShowResultMessage(result);
                    return;
                }

                BindSendConnector();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_JRULES_DELETE_SMARTHOST", ex);
            }
        }

        /// <summary>
        /// Returns the connector's stored size in bytes, where -1 means unlimited, or 0 when no
        /// connector exists. Add and delete use it so they keep the size as it is.
        /// </summary>
        private static long GetCurrentMaxMessageSize()
        {
            long maxMessageSize = 0;
            ExchangeSendConnector connector = ES.Services.ExchangeServer.GetSendConnector(PanelRequest.ItemID, PanelRequest.AccountID);
            if (connector != null)
                maxMessageSize = connector.MaxMessageSize;
            return maxMessageSize;
        }
        #endregion

        #region btnSave
        protected void btnSave_Click(object sender, EventArgs e)
        {
            SaveMaxMessageSize();
        }
        #endregion

        #region btnExit
        protected void btnExit_Click(object sender, EventArgs e)
        {
            SaveMaxMessageSize();
            // Stays on the page after a failed or rejected save so the message is visible; it
            // redirects to the rules list only after a successful save.
            if (!settingsSaved)
                return;
            Response.Redirect(PortalUtils.EditUrl("ItemID", PanelRequest.ItemID.ToString(),
               "jrules",
               "SpaceID=" + PanelSecurity.PackageId.ToString()));
        }
        #endregion

        private void SaveMaxMessageSize()
        {
            try
            {
                // An empty size box is accepted only when unlimited is checked.
                if (!chkMaxMessageSizeUnlimited.Checked && string.IsNullOrEmpty(txtMaxMessageSize.Text))
                {
                    messageBox.ShowErrorMessage("EXCHANGE_JOURNALING_ENTER_MAXMESSAGESIZE");
                    return;
                }

                long messageSize;
                // When unlimited is checked, the size is -1 whatever the textbox holds. Otherwise
                // text that is not a whole number is rejected.
                if (chkMaxMessageSizeUnlimited.Checked)
                    messageSize = -1;
                else
                    if (!long.TryParse(txtMaxMessageSize.Text, out messageSize))
                    {
                        messageBox.ShowErrorMessage("EXCHANGE_JOURNALING_ENTER_MAXMESSAGESIZE");
                        return;
                    }
                // The saved host list comes from the grid, and at least one host is required
                // before the size is saved.
                List<string> newSmartHosts = GetSmartHosts();
                if (newSmartHosts.Count == 0)
                {
                    messageBox.ShowErrorMessage("EXCHANGE_JOURNALING_PLEASE_ADD_SMARTHOST");
                    return;
                }
                // Converts megabytes to bytes; for example, 25 becomes 26214400. Zero and -1 pass
                // through unchanged.
                if (messageSize > 0)
                    messageSize *= 1024 * 1024;

                int result = ES.Services.ExchangeServer.SetSendConnector(PanelRequest.ItemID, PanelRequest.AccountID, newSmartHosts.ToArray(), messageSize);
                // settingsSaved changes only on a non-negative result, which is the condition
                // btnExit_Click uses to redirect.
                if (result < 0)
                    messageBox.ShowResultMessage(result);
                else
                    settingsSaved = true;
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_JOURNALING_SAVE_RULE", ex);
            }
        }

        /// <summary>
        /// Reads the data key of each row, giving the host list as it was last bound, in grid
        /// order.
        /// </summary>
        private List<string> GetSmartHosts()
        {
            List<string> smartHosts = new List<string>();
            for (int i = 0; i < gvEmails.Rows.Count; ++i)
                smartHosts.Add(gvEmails.DataKeys[i].Value.ToString());
            return smartHosts;
        }

        #region Render
        protected override void OnPreRender(EventArgs e)
        {
            // Server binding writes "0" for unlimited, so this hides the box only when the text is
            // "-1", the value ToggleQuota writes.
            txtMaxMessageSize.Style["display"] = txtMaxMessageSize.Text == "-1" ? "none" : "inline";
            // The minimum value passed is 0, so the clamping branch inside ToggleQuota does not
            // apply here.
            chkMaxMessageSizeUnlimited.Attributes["onclick"] = String.Format("ToggleQuota('{0}', '{1}', {2});",
                                                                             txtMaxMessageSize.ClientID,
                                                                             chkMaxMessageSizeUnlimited.ClientID,
                                                                             0);
            base.OnPreRender(e);
        }

        private void WriteScriptBlock()
        {
            string blockKey = "MaxMessageSizeScript";
            if (!Page.ClientScript.IsClientScriptBlockRegistered(blockKey))
            {
                // When unlimited is ticked, ToggleQuota hides the textbox and sets it to -1; when
                // it is cleared, the script shows the box and resets it to 0.
                Page.ClientScript.RegisterClientScriptBlock(GetType(), blockKey, @"<script language='javascript' type='text/javascript'>
                        function ToggleQuota(txtId, chkId, minValue)
                        {   
                            var unlimited = document.getElementById(chkId).checked;
                            document.getElementById(txtId).style.display = unlimited ? 'none' : 'inline';
                            document.getElementById(txtId).value = unlimited ? '-1' : '0';
                            if (minValue > 0) 
                            {
                                if (document.getElementById(txtId).value < minValue) document.getElementById(txtId).value = minValue;
                            }
                        }
                        </script>");
            }
        }
        #endregion
    }
}

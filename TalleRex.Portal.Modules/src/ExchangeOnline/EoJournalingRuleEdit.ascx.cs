/*
 * Edits the smart host list of the outbound connector whose identity is the requested name, using
 * a grid of hosts, a text box and add and delete buttons. Each change rebuilds the whole host list
 * from the grid's data keys and writes it back in one SetOutboundConnector call. BindSendConnector
 * then reloads the grid from the service, so after a successful write the grid shows what the
 * service returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.Portal.ExchangeOnline.UserControls.ModuleBases;
using TalleRex.Providers.ExchangeOnlineServices.Journaling;

namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoJournalingRuleEdit : EoJournalingRulesModuleBase
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Binding only on the first request leaves the grid to be restored from view state on
            // postbacks, and the handlers read their DataKeys from that restored grid.
            if (!Page.IsPostBack)
            {
                litDisplayName.Text = PanelRequest.Name;
                BindSendConnector();
            }          
        }

        protected void btnAddSmartHost_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid) return;

            try
            {
                // Starts from the hosts already in the grid because the call sends the connector's
                // full list; for example, grid hosts a and b plus typed c sends a, b, c. A host
                // already present is appended again as typed.
                var currentSmartHosts = GetSmartHosts();
                currentSmartHosts.Add(smartHost.Text);

                var connector = new ExchangeOnlineOutboundConnector()
                {
                    Identity = PanelRequest.Name,
                    SmartHosts = currentSmartHosts.ToList()
                };
                ES.Services.ExchangeOnline.SetOutboundConnector(PanelRequest.ItemID, connector);
                BindSendConnector();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_JOURNALING_ADD_SMARTHOST", ex);
            }

            // Cleared whether or not the call succeeded, so a failed entry has to be typed again.
            smartHost.Text = string.Empty;

        }

        protected void btnDeleteSmartHost_Click(object sender, EventArgs e)
        {
            // Collects the keys of unchecked rows, which become the new full list; row index i
            // matches DataKeys index i because both come from the same binding.
            List<string> remainingSmartHosts = new List<string>();
            for (int i = 0; i < gvSmartHosts.Rows.Count; i++)
            {
                if (!((CheckBox)gvSmartHosts.Rows[i].FindControl("chkSelect")).Checked)
                {
                    remainingSmartHosts.Add(gvSmartHosts.DataKeys[i].Value.ToString());
                }
            }

            // Equal counts mean no row was checked, and an empty list would remove the last
            // host, so in either case no service call is made.
            if (remainingSmartHosts.Count == gvSmartHosts.Rows.Count || remainingSmartHosts.Count == 0)
            {
                messageBox.ShowWarningMessage("JOURNALING_SELECT_SMARTHOSTS_TO_DELETE");
                return;
            }

            try
            {              
                var connector = new ExchangeOnlineOutboundConnector()
                {
                    Identity = PanelRequest.Name,
                    SmartHosts = remainingSmartHosts.ToList()
                };
                ES.Services.ExchangeOnline.SetOutboundConnector(PanelRequest.ItemID, connector);
                BindSendConnector();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_JRULES_DELETE_SMARTHOST", ex);
            }
        }

        private void BindSendConnector()
        {
            try
            {
                var connector = ES.Services.ExchangeOnline.GetOutboundConnector(PanelRequest.ItemID, PanelRequest.Name);
                // A null connector binds a null source, giving an empty grid and a total of "0";
                // each host is wrapped in an anonymous object with a single Sh property.
                gvSmartHosts.DataSource = connector?.SmartHosts.Select(sh => new { Sh = sh });
                gvSmartHosts.DataBind();
                lblTotal.Text = connector?.SmartHosts.Count().ToString() ?? "0";
                if (gvSmartHosts.Rows.Count == 1)
                {
                    btnDeleteAddresses.ToolTip = "Please select not last Send Connector";
                }
                else
                    btnDeleteAddresses.ToolTip = "";
                // Delete is offered only with two or more hosts, which together with the check in
                // the delete handler keeps at least one host on the connector.
                btnDeleteAddresses.Enabled = gvSmartHosts.Rows.Count > 1;
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_JOURNALING_GET", ex);
            }

        }

        private List<string> GetSmartHosts()
        {
            var smarthosts = new List<string>();
            // Keys come from the grid as last bound and restored, not from a fresh service read.
            foreach (DataKey dataKey in gvSmartHosts.DataKeys)
            {
                smarthosts.Add(dataKey.Value.ToString());
            }

            return smarthosts;
        }
    }
}

/*
 * Handles the journaling rules list page: the add button redirects to the creation URL, and a
 * DeleteItem row command removes the rule named in its argument through the service and reports
 * the outcome in the message box.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex;
using TalleRex.Portal;
using TalleRex.Portal.ExchangeOnline.UserControls.ModuleBases;

namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoJournalingRules : EoJournalingRulesModuleBase
    {
        protected void btnAddRule_Click(object sender, EventArgs e)
        {
            Response.Redirect(_urlHelper.GetCreatingUrl());
        }

        protected void gvRules_RowCommand(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "DeleteItem")
            {
                // Other command names are ignored; the argument carries the rule name that the
                // service uses to find the rule.
                string ruleName = e.CommandArgument.ToString();

                try
                {
                    ES.Services.ExchangeOnline.RemoveJournalingRule(PanelRequest.ItemID, ruleName);
                    messageBox.ShowSuccessMessage("EO_DELETE_JOURNALING_RULE");
                }
                catch (Exception ex)
                {
                    messageBox.ShowErrorMessage("EO_DELETE_JOURNALING_RULE", ex);
                }
            }
        }
    }
}

/*
 * Fills two list boxes with an organization's Office 365 users and its Azure role definitions, and
 * exposes the organization's item id to client script. Page_Load copies PanelRequest.ItemID into
 * ItemId and emits it as a global JavaScript variable. Page_Load does not fill the lists, so the
 * host must call BindData.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public partial class AzureSubscriptionAccessControl : System.Web.UI.UserControl
    {
        #region Properties

        public int ItemId
        {
            get;
            set;
        }

        #endregion

        protected void Page_Init(object sender, EventArgs e)
        {

        }

        private void RegisterStatusScript()
        {
            Page.ClientScript.RegisterClientScriptInclude("chosen", ResolveUrl("~/Scripts/chosen.jquery.min.js"));
        }

        #region Methods

        protected void Page_Load(object sender, EventArgs e)
        {
            RegisterStatusScript();

            ItemId = PanelRequest.ItemID;

            // Registered under a fixed key, so the variable is emitted once per page; the id is
            // written as a bare JavaScript number.
            Page.ClientScript.RegisterStartupScript(
                GetType(),
                "ItemIdInitialization",
                $@"<script type='text/javascript'>
                    var ItemId = {ItemId};
                </script>");
        }

        public void BindData()
        {
            // Starting at row 0 with page size int.MaxValue fetches every user in one page, then
            // filters to Office 365 accounts. Each item is shown as "Name (upn)" and keyed by the
            // UPN.
            var userList = ES.Services.Organizations.GetOrganizationUsersPaged(PanelRequest.ItemID, null, null, null, 0, int.MaxValue, 0, 0, null, "").PageUsers.Where(user => user.IsO365Account)
                .Select(user => new ListItem { Value = user.UserPrincipalName, Text = user.DisplayName + $" ({user.UserPrincipalName})" });

            ddlUsers.DataSource = userList;
            ddlUsers.DataBind();

            // Roles are listed by name, which is used as both value and text.
            var azureRoleDefinitionList = ES.Services.MicrosoftOnline.GetAzureRoleDefinitions(PanelRequest.ItemID)
                .Select(role => new ListItem { Value = role.RoleName, Text = role.RoleName });

            ddlRoles.DataSource = azureRoleDefinitionList;
            ddlRoles.DataBind();
        }

        #endregion
    }
}

namespace TalleRex.Portal.SkinControls
{
    using System.Web.UI;
    using System.Web.UI.WebControls;

    /// <summary>
    /// The check box list of the device screens (DeviceDetails' low-drive-space disks): a CheckBoxList whose
    /// items render as SimpleCheckBox does (labels around each box, disabled state as a class).
    /// </summary>
    public class SimpleCheckBoxList : CheckBoxList
    {
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(new CheckBoxHtmlTextWriter(writer, Enabled));
        }
    }
}

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    using System;
    using System.Linq;
    using System.Web.UI.WebControls;
    using TalleRex.Providers.Base.HostedSolution;

    /// <summary>
    /// One organization user picked from a list (UserDetail's manager): the users of the organization
    /// (esOrganizations.SearchAccounts), an empty first item for none. GetAccount answers the chosen user's
    /// account name ("" for none), the form the manager is saved under (UpdateO365UserAttributes' managerAccountName).
    /// </summary>
    public class UserSelector : TalleRexControlBase
    {
        private readonly DropDownList ddlUser = new DropDownList { ID = "ddlUser", CssClass = "form-control" };

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(ddlUser);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (IsPostBack || ddlUser.Items.Count > 0 || PanelRequest.ItemID <= 0)
                return;
            BindUsers();
        }

        private void BindUsers()
        {
            ddlUser.Items.Add(new ListItem("", ""));
            var users = ES.Services.Organizations.SearchAccounts(PanelRequest.ItemID, "DisplayName", "%", "DisplayName", false);
            foreach (var user in users ?? new TalleRex.Providers.HostedSolution.OrganizationUser[0])
                ddlUser.Items.Add(new ListItem(user.DisplayName, user.AccountName));
        }

        public string GetAccount()
        {
            return ddlUser.SelectedValue ?? "";
        }

        public void SetAccount(OrganizationUser user)
        {
            if (ddlUser.Items.Count == 0 && PanelRequest.ItemID > 0)
                BindUsers();
            ddlUser.ClearSelection();
            if (user == null || string.IsNullOrEmpty(user.AccountName))
                return;
            var item = ddlUser.Items.FindByValue(user.AccountName);
            if (item == null)
                ddlUser.Items.Add(item = new ListItem(user.DisplayName, user.AccountName));
            item.Selected = true;
        }
    }

    /// <summary>
    /// The Azure IoT hub connection string of the Windows agent policy (WinAgentSettingsEdit): a secret, so it is
    /// never written back to the page; an empty box keeps the stored value (GetValue's argument), text replaces it.
    /// </summary>
    public class IotConnectionString : TalleRexControlBase
    {
        private readonly TextBox txtConnectionString = new TextBox { ID = "txtConnectionString", CssClass = "form-control", TextMode = TextBoxMode.Password };

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(txtConnectionString);
        }

        public void SetValue(string value)
        {
            txtConnectionString.Attributes["placeholder"] = string.IsNullOrEmpty(value) ? "" : "********";
        }

        public string GetValue(string currentValue)
        {
            return string.IsNullOrEmpty(txtConnectionString.Text) ? currentValue : txtConnectionString.Text.Trim();
        }
    }
}

namespace TalleRex.Portal
{
    /// <summary>
    /// One row of UserActions' personal-folder results grid (gvFolderResults): the user and the outcome,
    /// StatusCode holding the result key until PrepareBulkResult replaces it with its localized text.
    /// </summary>
    public class BulkResult
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string StatusCode { get; set; }
    }
}

/*
 * Shows and saves whether one organization user has the bot admin role. The user is loaded lazily
 * through the User property from the request's ItemID and AccountID, and its data fills the title
 * and checkbox on the first load only. On save, the checkbox value goes to the bot service
 * together with the user's current debug flag. Save & exit redirects to a list chosen by the
 * request context, and only when the update reports success.
 */
using System;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.ExchangeServer.UserControls;
using TalleRex.Providers.HostedSolution;
using HostingSolution = TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.Bot
{
    public class BotSettings : TalleRexModuleBase
    {
        private OrganizationUser _user;

        protected UserTitle UserTitle;
        protected UserTabs UserTabsId;
        protected System.Web.UI.WebControls.Label lblEnableBot;
        protected SkinControls.SimpleCheckBox chkBotAdmin;
        protected ItemButtonPanel buttonPanel;

        /// <summary>
        /// Fetched at most once per page instance; a postback creates a new instance, so saving
        /// loads the user again.
        /// </summary>
        private OrganizationUser User
        {
            get
            {
                return _user ??
                       (_user = ES.Services.Organizations.GetUserGeneralSettingsWithExtraData(PanelRequest.ItemID,
                                                                                           PanelRequest.AccountID));
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                UserTitle.User = User;
                chkBotAdmin.Checked = User.IsBotAdmin;
            }
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            SaveSettings();
        }

        protected void btnSaveExit_Click(object sender, EventArgs e)
        {
            if (SaveSettings())
            {
                string mode = string.Empty;
                // Context "Mailbox" returns to the mailboxes list, "EO" to eo_mailboxes, and any
                // other value to users.
                if (PanelRequest.Context == "Mailbox")
                    mode = "mailboxes";
                else if (PanelRequest.Context == "EO")
                    mode = "eo_mailboxes";
                else
                    mode = "users";
                Response.Redirect(PortalUtils.EditUrl("ItemID", PanelRequest.ItemID.ToString(), mode, new string[] { "SpaceID=" + PanelSecurity.PackageId.ToString() }));
            }
        }

        private bool SaveSettings()
        {
            return ES.Services.Bot.UpdateBotUserAdminRole(PanelRequest.ItemID, PanelRequest.AccountID, chkBotAdmin.Checked, User.IsBotDebugEnabled);
        }
    }

    
}

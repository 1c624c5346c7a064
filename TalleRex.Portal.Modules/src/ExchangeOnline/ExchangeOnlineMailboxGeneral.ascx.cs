/*
 * Edits the general settings of one mailbox, which the request identifies by ItemID and Name. On
 * first load the page reads the mailbox's general data through ExchangeOnlineHelper into the name,
 * initials, alias and display-name boxes and the hide-from-address-book checkbox. Save overrides
 * the module base hook: it builds a new model from those same controls, writes it back through a
 * second helper instance and reports the outcome in messageBox. A separate link and button send
 * the user to the attributes edit page for the same mailbox.
 */
using System;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;
using TalleRex.Providers.ExchangeOnlineServices;
using Localize = System.Web.UI.WebControls.Localize;
using CheckBox = System.Web.UI.WebControls.CheckBox;

namespace TalleRex.Portal.ExchangeOnline
{
    public class ExchangeOnlineMailboxGeneral : ExchangeOnlineModuleBase
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected System.Web.UI.WebControls.Image Image1;
        protected Localize locTitle;
        protected System.Web.UI.WebControls.Literal litDisplayName;
        protected System.Web.UI.WebControls.Image imgVipUser;
        protected System.Web.UI.WebControls.Label litServiceLevel;
        protected UserControls.ExchangeOnlineMailboxTabs tabs;
        protected Portal.UserControls.SimpleMessageBox messageBox;
        protected System.Web.UI.UpdatePanel GeneralUpdatePanel;
        protected System.Web.UI.WebControls.Panel General;
        protected UserControls.ExchangeOnlineModelFieldBox FirstNameFieldBox;
        protected UserControls.ExchangeOnlineModelFieldBox LastNameFieldBox;
        protected UserControls.ExchangeOnlineModelFieldBox InitailsFieldBox;
        protected UserControls.ExchangeOnlineModelFieldBox DisplayNameFieldBox;
        protected UserControls.ExchangeOnlineModelFieldBox AliasFieldBox;
        protected System.Web.UI.WebControls.Panel MainPanel;
        protected System.Web.UI.WebControls.Label lblHideFromAdressBook;
        protected CheckBox chkHideFromAdressBook;
        protected ItemButtonPanel buttonPanel;
        protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Fills the controls only on the first request. On a postback they already hold the
            // user's input, and reloading would overwrite the edits before Save reads them.
            if (!IsPostBack)
            {
                string name = PanelRequest.Name;
                int accountId = PanelRequest.ItemID;

                var helper = new ExchangeOnlineHelper(this);
                var model = helper.GetMailBoxGeneralData(accountId, name);
                FirstNameFieldBox.Text = model.FirstName;
                LastNameFieldBox.Text = model.LastName;
                InitailsFieldBox.Text = model.Initials;
                DisplayNameFieldBox.Text = model.DisplayName;
                AliasFieldBox.Text = model.Alias;
                // The header literal shows the display name stored on the server, not any later
                // edit to DisplayNameFieldBox.
                litDisplayName.Text = model.DisplayName;
                chkHideFromAdressBook.Checked = model.HideFromAdressBook;
                litDisplayName.Text = model.DisplayName;
            }
        }

        /// <summary>
        /// The URL is keyed by AccountID and also carries SpaceID, Name, ItemID and
        /// Context=Mailbox. For example, with ItemID 42 and Name "jdoe", the attributes page
        /// receives ItemID=42 and Name=jdoe, so it can address the same mailbox.
        /// </summary>
        public string GetAttributesLink()
        {
            return EditUrl("AccountID", PanelRequest.AccountID.ToString(),
                "eo_mailbox_edit_general_attributes",
                new[]
                {
                    "SpaceID=" + PanelSecurity.PackageId,
                    "Name=" + PanelRequest.Name,
                    "ItemID=" + PanelRequest.ItemID,
                    "Context=Mailbox"
                });
        }

        public void EditAttributesTableButton_Click(object sender, EventArgs e)
        {
            Response.Redirect(GetAttributesLink());
        }

        /// <summary>
        /// Sends every field as the controls currently hold it, whether edited or not, so the
        /// stored values become exactly what the form shows. The method returns true only when
        /// SaveExchangeOnlineMailboxGeneralData completes without throwing.
        /// </summary>
        protected override bool Save()
        {
            bool saveResult = false;

            try
            {
                string name = PanelRequest.Name;
                int accountId = PanelRequest.ItemID;

                var helper = new ExchangeOnlineHelper(this);
                var model = new TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxGeneral
                {
                    FirstName = FirstNameFieldBox.Text,
                    Alias = AliasFieldBox.Text,
                    DisplayName = DisplayNameFieldBox.Text,
                    Initials = InitailsFieldBox.Text,
                    LastName = LastNameFieldBox.Text,
                    HideFromAdressBook = chkHideFromAdressBook.Checked
                };

                helper.SaveExchangeOnlineMailboxGeneralData(accountId, name, model);

                messageBox.ShowSuccessMessage("EO_GENERAL_SETTINGS");
                saveResult = true;
            }
            catch (Exception ex)
            {
                saveResult = false;
                messageBox.ShowErrorMessage("EO_GENERAL_SETTINGS", ex);
            }

            return saveResult;
        }
    }
}

/*
 * Shows and edits the contact details of one mailbox. On the first request, Page_Load reads the
 * mailbox from ExchangeOnlineHelper and copies each value into its field box. It also reads the
 * general data, which it uses for the heading. Save, which overrides the module base, builds a
 * provider model from the boxes, sends it in one helper call, and shows the outcome in the message
 * box. Both methods take the mailbox from the request's Name and ItemID, so they work on the same
 * mailbox.
 */
using System;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;
using TalleRex.Providers.ExchangeOnlineServices;
using Localize = System.Web.UI.WebControls.Localize;

namespace TalleRex.Portal.ExchangeOnline
{
    /// <summary>
    /// Contact information tab of a mailbox. It shows twelve contact fields and saves them back
    /// together.
    /// </summary>
    public class ExchangeOnlineMailboxContactInformation : ExchangeOnlineModuleBase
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
        /// <summary>
        /// Each field box maps to the model property of the same name in both Page_Load and Save.
        /// The exception is NotesBox, which maps to Notes.
        /// </summary>
        protected UserControls.ExchangeOnlineModelFieldBox Street;
        protected UserControls.ExchangeOnlineModelFieldBox PostalCode;
        protected UserControls.ExchangeOnlineModelFieldBox City;
        protected UserControls.ExchangeOnlineModelFieldBox State;
        protected UserControls.ExchangeOnlineModelFieldBox Country;
        protected UserControls.ExchangeOnlineModelFieldBox WorkPhone;
        protected UserControls.ExchangeOnlineModelFieldBox MobilePhone;
        protected UserControls.ExchangeOnlineModelFieldBox Fax;
        protected UserControls.ExchangeOnlineModelFieldBox Office;
        protected UserControls.ExchangeOnlineModelFieldBox HomePhone;
        protected UserControls.ExchangeOnlineModelFieldBox WebPage;
        protected UserControls.ExchangeOnlineModelFieldBox NotesBox;
        protected ItemButtonPanel buttonPanel;
        protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;


        protected void Page_Load(object sender, EventArgs e)
        {
            // Fill only on the first request. Otherwise the posted edits would be replaced by
            // stored values before Save runs.
            if (!IsPostBack)
            {
                string name = PanelRequest.Name;
                // ItemID from the request is the value passed as the account id to every helper
                // call in this class.
                int accountId = PanelRequest.ItemID;

                var helper = new ExchangeOnlineHelper(this);
                var model = helper.GetExchangeOnlineMaiboxContactInformation(accountId, name);

                Street.Text = model.Street;
                PostalCode.Text = model.PostalCode;
                City.Text = model.City;
                State.Text = model.State;
                Country.Text = model.Country;
                WorkPhone.Text = model.WorkPhone;
                MobilePhone.Text = model.MobilePhone;
                Fax.Text = model.Fax;
                Office.Text = model.Office;
                HomePhone.Text = model.HomePhone;
                WebPage.Text = model.WebPage;
                NotesBox.Text = model.Notes;

                // This extra lookup is needed only for the display name in the page heading.
                var generalModel = helper.GetMailBoxGeneralData(accountId, name);
                litDisplayName.Text = generalModel.DisplayName;
            }
        }

        /// <summary>
        /// Returns true only if the helper call and the success message both finish without
        /// throwing. Any exception in that span leads to false and an error message under the same
        /// resource key.
        /// </summary>
        protected override bool Save()
        {
            bool saveResult = false;

            try
            {
                string name = PanelRequest.Name;
                // These are read again on each postback, so Save targets the mailbox named by the
                // current request rather than values kept from the first load.
                int accountId = PanelRequest.ItemID;

                var helper = new ExchangeOnlineHelper(this);
                // The name is fully qualified because, inside this namespace, the short name
                // resolves to this page class, not the provider model.
                var model = new TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxContactInformation()
                {
                    City = City.Text,
                    Country = Country.Text,
                    Fax = Fax.Text,
                    HomePhone = HomePhone.Text,
                    MobilePhone = MobilePhone.Text,
                    Notes = NotesBox.Text,
                    PostalCode = PostalCode.Text,
                    State = State.Text,
                    Street = Street.Text,
                    WebPage = WebPage.Text,
                    WorkPhone = WorkPhone.Text,
                    Office = Office.Text
                };

                // Every field is sent as it is now shown, including blank boxes. One save covers
                // all twelve fields.
                helper.SaveExchangeOnlineMailboxContactInformation(accountId, name, model);
                messageBox.ShowSuccessMessage("EO_MAILBOX_CONTACT_INFORMATION");

                // This is set only after the success message, so an exception from
                // ShowSuccessMessage also ends in the catch block and returns false.
                saveResult = true;
            }
            catch (Exception ex)
            {
                saveResult = false;
                // The exception goes to the message box and is not rethrown, so the caller learns
                // of the failure only through the false result.
                messageBox.ShowErrorMessage("EO_MAILBOX_CONTACT_INFORMATION", ex);
            }

            return saveResult;
        }
    }
}

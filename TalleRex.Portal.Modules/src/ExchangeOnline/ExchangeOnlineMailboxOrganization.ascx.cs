/*
 * Shows and edits the organization details of one mailbox. On first load the page reads title,
 * department, company, direct reports and the list of manager candidates through
 * ExchangeOnlineHelper, then selects the current manager in the combo box. A second helper call
 * fetches general data, used only for the header display name. Save sends company, department,
 * title and the selected manager's name, and reports the result in messageBox.
 */
using System;
using System.Linq;
using System.Web.UI;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;
using TalleRex.Providers.ExchangeOnlineServices;
using Localize = System.Web.UI.WebControls.Localize;

namespace TalleRex.Portal.ExchangeOnline
{
    public class ExchangeOnlineMailboxOrganization : ExchangeOnlineModuleBase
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
        protected UserControls.ExchangeOnlineModelFieldBox TitleFieldBox;
        protected UserControls.ExchangeOnlineModelFieldBox DepartmentFieldBox;
        protected UserControls.ExchangeOnlineModelFieldBox CompanyFieldBox;
        protected UserControls.ExchangeOnlineModelComboBox ManagerComboBox;
        protected UserControls.ExchangeOnlineModelFieldBox DirectReportsFieldBox;
        protected ItemButtonPanel buttonPanel;
        protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;


        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                string name = PanelRequest.Name;
                int accountId = PanelRequest.ItemID;

                var helper = new ExchangeOnlineHelper(this);
                var model = helper.GetMailboxOrganization(accountId, name);

                CompanyFieldBox.Text = model.Company;
                DepartmentFieldBox.Text = model.Department;
                // Direct reports appear in a text box, but Save never reads this box, so changes
                // to it are not sent.
                DirectReportsFieldBox.Text = model.DirectReports;
                TitleFieldBox.Text = model.Title;
                // Each candidate becomes a UserNameItem. DisplayName is what the list shows and
                // Name is the key. Items must be assigned before SetCurrentItemByName, which looks
                // up model.Manager among them.
                ManagerComboBox.Items = model.ManagerCandidates.Select(model1 =>
                    new UserNameItem()
                    {
                        DisplayName = model1.DisplayName,
                        Name = model1.Name
                    }).ToList();

                ManagerComboBox.SetCurrentItemByName(model.Manager);


                // This call serves only the header literal; the organization model has no display
                // name.
                var generalModel = helper.GetMailBoxGeneralData(accountId, name);
                litDisplayName.Text = generalModel.DisplayName;
            }
        }

        protected override bool Save()
        {
            bool saveResult = false;

            try
            {
                string name = PanelRequest.Name;
                int accountId = PanelRequest.ItemID;

                var helper = new ExchangeOnlineHelper(this);

                // Manager is sent as the selected item's Name, not its DisplayName, matching the
                // key used on load.
                var model = new ExchangeOnlineMailboxOrganizationUpdate()
                {
                    Company = CompanyFieldBox.Text,
                    Department = DepartmentFieldBox.Text,
                    Title = TitleFieldBox.Text,
                    Manager = ManagerComboBox.GetCurrentName()
                };

                helper.SaveMailboxOrganization(accountId, name, model);

                messageBox.ShowSuccessMessage("EO_MAILBOX_ORGANIZATION");

                saveResult = true;
            }
            catch (Exception ex)
            {
                saveResult = false;
                messageBox.ShowErrorMessage("EO_MAILBOX_ORGANIZATION", ex);
            }

            return saveResult;
        }


    }
}

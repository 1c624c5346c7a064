/*
 * Provides the action dropdown for a list of Exchange Online mailboxes: convert the mailbox type,
 * turn email security on or off, and enable or disable daily journal email for the checked
 * mailboxes. Page_Load removes actions the package cannot use. btnApply_Click runs simple actions
 * straight away. Converting and enabling journal email first save the checked ids in ViewState and
 * open a modal for extra input; the modal's OK handler then calls FireExecuteAction the same way.
 * The parameterless DoAction collects the ids from the grid, the form or that saved buffer. It
 * dispatches through DoAction(identities) to a per-action loop over the service and shows the
 * result in the message box found by MessageBoxId.
 */
namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    #region Usings
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.UI.WebControls;

    using TalleRex.EnterpriseServer;
    using TalleRex.Portal.UserControls;
    using TalleRex.Providers.ControlPanel;
    using TalleRex.Providers.Base.HostedSolution;
    using TalleRex.Providers.Base.EmailSecurity;
    #endregion

    #region class EoMailboxListActions


    public class EoMailboxListActions : ActionListControlBase<EoMailboxActionTypes, string>
    {
        #region Controls

        protected System.Web.UI.UpdatePanel tblActions;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlEoMailboxesActions;
        protected TalleRex.Portal.SkinControls.SimpleButton btnApply;
        protected Panel ConvertMailBoxPanel;
        protected Localize locConvertMailboxHeader;
        protected Literal litConvertMailbox;
        protected ExchangeOnlineMailboxTypeSelector selMailboxType;
        protected TalleRex.Portal.SkinControls.SimpleButton btnConvertMailbox;
        protected TalleRex.Portal.SkinControls.SimpleButton btnConvertMailboxCancel;
        protected Panel EnablingEmailProtectionReportPanel;
        protected Localize locEnablingEmailProtectionReportPanel;
        protected Literal litEmailProtectionReportFrequency;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlEmailProtectionReportFrequency;
        protected TalleRex.Portal.SkinControls.SimpleButton btnEnablingEmailProtectionReportOk;
        protected TalleRex.Portal.SkinControls.SimpleButton btnEnablingEmailProtectionReportCancel;
        protected AjaxControlToolkit.ModalPopupExtender Modal;
        protected Button FakeModalPopupTarget;

        #endregion

        #region Properties

        /// <summary>
        /// MessageId settings for Modal popup
        /// </summary>
        public string MessageBoxId
        {
            get;
            set;
        }

        /// <summary>
        /// Shortened messageBox 
        /// </summary>
        protected SimpleMessageBox MessageBox
        {
            // Searches the direct parent first and, if nothing is found there, the ancestor four
            // levels up. The result is null when neither contains a SimpleMessageBox named
            // MessageBoxId.
            get { return (this.Parent.FindControl(this.MessageBoxId) as SimpleMessageBox) ?? (this.Parent.Parent.Parent.Parent.FindControl(this.MessageBoxId) as SimpleMessageBox); }
        }

        #endregion

        #region Properties Overrides

        /// <summary>
        /// Items container Ddl
        /// </summary>
        protected override ListItemCollection Items
        {
            // These two overrides expose the dropdown's items and current value to the base class.
            get { return this.ddlEoMailboxesActions.Items; }
        }

        /// <summary>
        /// Selected action index
        /// </summary>
        protected override string SelectedValue
        {
            get { return this.ddlEoMailboxesActions.SelectedValue; }
        }

        /// <summary>
        /// Buffer container for selected Ids (for popup)
        /// </summary>
        private List<string> SelectedIdsForPopUp
        {
            // Carries the ids that were checked when a modal opened across the postback made by
            // the modal's OK button. When nothing is stored, the getter returns a fresh empty list
            // rather than null.
            get
            {
                if (this.ViewState["EoMailboxListActions_SelectedIds"] == null)
                {
                    return new List<string>();
                }
                return (List<string>)this.ViewState["EoMailboxListActions_SelectedIds"];
            }
            set
            {
                this.ViewState["EoMailboxListActions_SelectedIds"] = value;
            }
        }

        #endregion

        #region Page Events

        /// <summary>
        /// The Page_Load server event handler on this user control is used
        /// to initialize view parameters
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">args</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.IsPostBack)
            {
                var availableGroups = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId).Groups;
                // Packages without the EmailSecurity group lose both email security actions.
                var emailSecurityGroupEnabled = availableGroups.ContainsKey("EmailSecurity");

                if (!emailSecurityGroupEnabled)
                {
                    this.RemoveActionItem(EoMailboxActionTypes.SetEmailSecurity);
                    this.RemoveActionItem(EoMailboxActionTypes.UnsetEmailSecurity);
                }
                // Journal email actions need both the EmailSecurity group and the daily journal
                // setting for the package. When either is missing, both actions are removed.
                // Otherwise the frequency list is preselected with the organization's default, as
                // its integer value in string form.
                if (
                    !emailSecurityGroupEnabled ||
                    !ES.Services.Servers.IsDailyJournalEmailsSettingsEnabled(
                        PanelSecurity.PackageId))
                {
                    this.RemoveActionItem(EoMailboxActionTypes.EnableDailyJournalEmail);
                    this.RemoveActionItem(EoMailboxActionTypes.DisableDailyJournalEmail);
                }
                else
                {
                    var exchangeHelper = new ExchangeHelper();
                    var defaultEmailSecurityFrequency =  exchangeHelper.GetDefaultEmailSecurityRecipientProtectionReportFrequency(
                        PanelRequest.ItemID, PanelSecurity.PackageId);
                    ddlEmailProtectionReportFrequency.SelectedValue = ((int)defaultEmailSecurityFrequency).ToString();
                }
            }
        }

        #endregion

        #region PublicMethods

        /// <summary>
        /// Raises on OK pressed ON modal dialog
        /// </summary>
        public override void ResetSelection()
        {
            // Clearing the dropdown selection leaves no action chosen for the next apply.
            this.ddlEoMailboxesActions.ClearSelection();
        }

        #endregion

        #region Server events handlers

        /// <summary>
        /// Applies selected action
        /// </summary>
        /// <returns>Result</returns>
        protected override int DoAction(List<string> identities)
        {
            // Each case returns a service result, where negative means failure. An action with no
            // case returns 0, which the caller treats as success.
            switch (this.SelectedAction)
            {
                case EoMailboxActionTypes.ConvertMailbox:
                    return this.ConvertMailbox(identities);
                case EoMailboxActionTypes.SetEmailSecurity:
                    return this.SetEmailSecurity(identities, true);
                case EoMailboxActionTypes.UnsetEmailSecurity:
                    return this.SetEmailSecurity(identities, false);
                case EoMailboxActionTypes.EnableDailyJournalEmail:
                    return this.EnableDailyJournalEmailEmail(identities);
                case EoMailboxActionTypes.DisableDailyJournalEmail:
                    return this.DisableDailyJournalEmailEmail(identities);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Applies selected action
        /// </summary>
        protected override void DoAction()
        {
            // Nothing can be read without a grid or a checkbox name, so the run ends silently.
            if (this.GridView == null && string.IsNullOrWhiteSpace(this.CheckboxesName))
            {
                return;
            }

            //Gets selected items
            var selectedItems = this.GetCheckedMailboxes();

            //Detects if popup was used
            if (selectedItems.Count == 0 && SelectedIdsForPopUp != null && SelectedIdsForPopUp.Count > 0)
            {
                // When the current request shows no checked boxes, the ids saved by btnApply_Click
                // are used instead, and the buffer is cleared so they are used only once. This
                // happens before the Undefined check, so an undefined action still discards the
                // buffer.
                selectedItems = new List<string>(SelectedIdsForPopUp);
                SelectedIdsForPopUp = null;
            }

            if (this.SelectedAction == EoMailboxActionTypes.Undefined)
            {
                return;
            }
            if (selectedItems.Count > 0)
            {
                try
                {
                    this.MessageBox.HideMessage();

                    // A negative result goes to the module's result display and returns early,
                    // skipping the success message and the grid rebind. A thrown exception is
                    // shown as an error, and the grid is still rebound.
                    var result = this.DoAction(selectedItems);
                    if (result < 0)
                    {
                        this.HostModule.ShowResultMessage(result);
                        return;
                    } 
                    this.MessageBox.ShowSuccessMessage(this.Message);
                }
                catch (Exception ex)
                {
                    this.MessageBox.ShowErrorMessage(this.Message, ex);
                }
                if (this.GridView != null)
                {
                    this.GridView.DataBind();
                }
            }
            else
            {
                // An empty selection only produces a warning, and no service call is made.
                this.MessageBox.ShowWarningMessage(this.Message);
            }
        }

        /// <summary>
        /// Handles the apply action
        /// </summary>
        protected void btnApply_Click(object sender, EventArgs e)
        {
            // Converting needs a mailbox type and enabling journal email needs a report frequency,
            // so these two actions collect input in a modal first. The checked ids are stored now
            // so DoAction can fall back on them after the modal's postback.
            switch (this.SelectedAction)
            {
                case EoMailboxActionTypes.ConvertMailbox:
                    //preserving selected items
                    SelectedIdsForPopUp = this.GetCheckedMailboxes();
                    //Shows popup
                    Modal.PopupControlID = ConvertMailBoxPanel.ID;
                    // PopupControlID is switched per action, so one modal extender serves both
                    // panels.
                    Modal.Show();
                    break;
                case EoMailboxActionTypes.EnableDailyJournalEmail:
                    //preserving selected items
                    SelectedIdsForPopUp = this.GetCheckedMailboxes();
                    //Shows popup
                    Modal.PopupControlID = EnablingEmailProtectionReportPanel.ID;
                    Modal.Show();
                    break;
                default:
                    //Call common handler
                    FireExecuteAction();
                    break;
            }
        }

        /// <summary>
        /// Handles modal confirmation
        /// </summary>
        protected void btnModalOk_Click(object sender, EventArgs e)
        {
            //Raises overriden handler
            FireExecuteAction();
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Allows to get checked mailLbox using old or new technique
        /// </summary>
        /// <returns>Cheked items values</returns>
        private List<string> GetCheckedMailboxes()
        {
            if (this.GridView != null)
            {
                // With a grid, the checkbox values come from its rows. Otherwise they are read
                // from the posted form using CheckboxesName and StorageFieldName.
                return Utils.GetCheckboxValuesFromGrid<string>(
                    this.GridView, this.CheckboxesName);
            }
            return Utils.GetCheckboxValuesFromRequestCollection<string>(
                this.Request.Form, this.CheckboxesName,
                this.StorageFieldName);
        }

        /// <summary>
        /// Converts selected mailboxes using cascading
        /// </summary>
        /// <param name="identities">Items to convert</param>
        /// <returns>Resut</returns>
        protected int ConvertMailbox(List<string> identities)
        {
            // The quota is checked for the whole batch before any mailbox is converted. On
            // failure, -2607 is returned, which DoAction passes to ShowResultMessage.
            if (!CheckMailboxTypesQuota(identities, this.selMailboxType.SelectedType))
            {
                return -2607;
            }

            //Converting each selected mailbox
            //In case server side error occurred - execution terminates immediatelly, having part of mailboxes converted
            foreach (string ident in identities)
            {
                var exception = ES.Services.ExchangeOnline.SetMailboxType(PanelRequest.ItemID, ident, this.selMailboxType.SelectedType);
                if (exception < 0)
                {
                    return exception;
                }
            }
            return 0;
        }

        private bool CheckMailboxTypesQuota(List<string> identities, int accountTypeId)
        {
            var orgStats = PackagesHelper.GetCachedOrgStatistics(PanelRequest.ItemID);
            // Resolves every identity as a user principal name, one service call each, to learn
            // its current account type.
            var accounts = identities.Select(identity => ES.Services.Organizations.GetAccountByUserPrincipalName(identity)).ToList();
            var acctCount = accounts.Count;

            switch (accountTypeId)
            {
                // Type 7 is never limited. Any type other than 7, 13, 14 and 15 is refused, and an
                // allocation of -1 skips the check for its type.
                case 7:
                    return true;
                case 13:
                case 14:
                    if (orgStats.AllocatedO365ResourceMailboxes == -1)
                    {
                        return true;
                    }

                    // Mailboxes already in the resource category do not add to usage. Example:
                    // with 10 allocated and 8 used, converting 3 mailboxes of which 1 is already a
                    // room mailbox adds 2, and 10 >= 8 + 2 passes. If none of the 3 is already a
                    // resource mailbox, 10 >= 11 fails.
                    acctCount -= accounts.Count(x => x.AccountType == ExchangeAccountType.EquipmentMailbox || x.AccountType == ExchangeAccountType.RoomMailbox);

                    return orgStats.AllocatedO365ResourceMailboxes >= orgStats.O365ResourceMailboxes + acctCount;
                case 15:
                    if (orgStats.AllocatedO365SharedMailboxes == -1)
                    {
                        return true;
                    }

                    // Same arithmetic against the shared mailbox allocation, discounting accounts
                    // that are already shared mailboxes.
                    acctCount -= accounts.Count(x => x.AccountType == ExchangeAccountType.SharedMailbox);

                    return orgStats.AllocatedO365SharedMailboxes >= orgStats.O365SharedMailboxes + acctCount;
                default:
                    return false;
            }
        }

        protected int SetEmailSecurity(List<string> identities, bool security)
        {
            // Stops at the first negative result, leaving earlier mailboxes changed. Otherwise it
            // returns the last result, or 0 for an empty list.
            var exception = 0;
            foreach (string ident in identities)
            {
                exception = ES.Services.ExchangeOnline.SetEmailSecurity(PanelRequest.ItemID, ident, security, true);
                if (exception < 0)
                {
                    return exception;
                }
            }

            return exception;
        }

        protected int EnableDailyJournalEmailEmail(List<string> identities)
        {
            var exception = 0;
            foreach (string ident in identities)
            {
                // The frequency is read from the modal's dropdown on each pass. A non-numeric
                // value throws, and DoAction reports that as an error.
                var frequency = (EmailSecurityRecipientProtectionReportFrequencyEnum)Convert.ToInt32(ddlEmailProtectionReportFrequency.SelectedValue);
                
                exception = ES.Services.ExchangeOnline.EnableDailyJournalEmail(PanelRequest.ItemID, ident, frequency);
                if (exception < 0)
                {
                    return exception;
                }
            }

            return exception;
        }

        protected int DisableDailyJournalEmailEmail(List<string> identities)
        {
            // Same stop-on-first-failure loop as SetEmailSecurity.
            var exception = 0;
            foreach (string ident in identities)
            {
                exception = ES.Services.ExchangeOnline.DisableDailyJournalEmail(PanelRequest.ItemID, ident);
                if (exception < 0)
                {
                    return exception;
                }
            }

            return exception;
        }
        #endregion
    }

    #endregion
}

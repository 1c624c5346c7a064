/*
 * Web Forms control that creates a new Exchange dynamic distribution group or edits an existing
 * one. Whether a group GUID is present in the request decides the mode. On the first request,
 * BindForm sets up the controls for that mode and, in edit mode, fills them from the stored group.
 * The create and update button handlers each run the page validators, check the name against other
 * recipients, and require at least one recipient type when custom types are chosen. They then
 * build a group object from the controls and pass it to the ExchangeServer service. Included
 * recipient types are held as one comma-separated string, which GetIncludeRecipientsValue and
 * SetIncludeRecipientsValue convert to and from the radio buttons and checkboxes.
 */
using TalleRex.Providers.HostedSolution;
using System;
using System.Linq;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.ExchangeServer
{
    public partial class ExchangeDynamicDistributionGroupEdit : TalleRexModuleBase
    {
        /// <summary>
        /// Resource keys shown through messageBox; the create and update keys serve as warning,
        /// error and success text depending on which messageBox method receives them.
        /// </summary>
        private const string CreateDynamicDistributionGroupMessageKey = "EXCHANGE_CREATE_DYNAMIC_DISTRIBUTION_GROUP";
        private const string UpdateDynamicDistributionGroupMessageKey = "EXCHANGE_UPDATE_DYNAMIC_DISTRIBUTION_GROUP";
        private const string CreateDynamicDistributionGroupRequiredCustomRecipientTypeMessageKey = "EXCHANGE_CREATE_DYNAMIC_DISTRIBUTION_GROUP_REQUIRED_CUSTOM_RECIPIENT_TYPE";
        private const string RecipientDisplayNameAlreadyExistMessageKey = "EXCHANGE_RECIPIENT_DISPLAY_NAME_ALREADY_EXIST";
        private const string EmailAddressAlreadyExistMessageKey = "EO_EMAIL_ADDRESS_ALREADY_EXIST";
        /// <summary>
        /// CreateDynamicDistributionGroup returns a string, so this code is compared as text, in
        /// its ToString form "-2620", rather than as a number.
        /// </summary>
        private const int ExchangeEmailAddressPolicyIsNotAppliedResultCode = -2620;

        /// <summary>
        /// Group identifier from the request; IsEditMode treats Guid.Empty as "no group", so
        /// whether this value is empty alone decides between create and edit mode.
        /// </summary>
        private Guid DynamicDistributionGroupId
        {
            get { return PanelRequest.GetGuid("DynamicDistributionGroupId"); }
        }

        private bool IsEditMode
        {
            get { return DynamicDistributionGroupId != Guid.Empty; }
        }

        /// <summary>
        /// The form is bound on every load, but BindForm returns at once on postbacks, so the
        /// button handlers see what the user typed rather than the stored values.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            BindForm();
        }

        protected void btnCreate_Click(object sender, EventArgs e)
        {
            CreateDynamicDistributionList();
        }

        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            UpdateDynamicDistributionList();
        }

        protected void btnUpdateAndExit_Click(object sender, EventArgs e)
        {
            UpdateDynamicDistributionList(redirectToMainGroupsPage: true);
        }
        protected void btnClose_Click(object sender, EventArgs e)
        {
            RedirectToDynamicDistributionGroups();
        }

        /// <summary>
        /// Sets up the page only on the first request; on postbacks it does nothing and leaves the
        /// current control state alone.
        /// </summary>
        private void BindForm()
        {
            if (IsPostBack)
            {
                return;
            }

            // Edit mode hides the email block, so the primary address cannot be changed here, and
            // it shows the edit tabs and update buttons instead of Create.
            if (IsEditMode)
            {
                editTabsSection.Visible = true;
                btnCreate.Visible = false;
                emailAddressBlock.Visible = false;

                // The GUID's string form is passed as the identity to look the group up.
                var group = ES.Services.ExchangeServer.GetDynamicDistributionGroup(PanelRequest.ItemID, DynamicDistributionGroupId.ToString());
                locTitle.Text = string.Format(GetLocalizedString("locTitleEdit.Text"), group.DisplayName);
                BindDynamicDistributionGroup(group);
            }
            else
            {
                editTabsSection.Visible = false;
                btnUpdate.Visible = false;
                btnUpdateAndExit.Visible = false;
                emailAddressBlock.Visible = true;
                locTitle.Text = GetLocalizedString("locTitle.Text");
            }
        }

        private void BindDynamicDistributionGroup(ExchangeDynamicDistributionGroup group)
        {
            txtDisplayName.Text = group.DisplayName;
            txtAlias.Text = group.Alias;
            txtNotes.Text = group.Notes;
            // The stored owner value is reduced to an account name, which
            // SetSelectedOwnerAccountName then matches against the item's user accounts.
            SetSelectedOwnerAccountName(group.GetManagedByAccountNameOnly());
            // Split is called on this string, so it must not be null; the stored value decides
            // which recipient radio button and checkboxes start checked.
            SetIncludeRecipientsValue(group.IncludedRecipients);
            scbHiddenFromAddressListsEnabled.Checked = group.HiddenFromAddressListsEnabled;
            tbConditionalStateOrProvince.Text = group.ConditionalStateOrProvince;
            tbConditionalCompany.Text = group.ConditionalCompany;
            tbConditionalDepartment.Text = group.ConditionalDepartment;
            tbConditionalCustomAttribute1.Text = group.ConditionalCustomAttribute1;
            tbConditionalCustomAttribute2.Text = group.ConditionalCustomAttribute2;
            tbConditionalCustomAttribute3.Text = group.ConditionalCustomAttribute3;
            tbConditionalCustomAttribute4.Text = group.ConditionalCustomAttribute4;
            tbConditionalCustomAttribute5.Text = group.ConditionalCustomAttribute5;
            tbConditionalCustomAttribute6.Text = group.ConditionalCustomAttribute6;
            tbConditionalCustomAttribute7.Text = group.ConditionalCustomAttribute7;
            tbConditionalCustomAttribute8.Text = group.ConditionalCustomAttribute8;
            tbConditionalCustomAttribute9.Text = group.ConditionalCustomAttribute9;
            tbConditionalCustomAttribute10.Text = group.ConditionalCustomAttribute10;
            tbConditionalCustomAttribute11.Text = group.ConditionalCustomAttribute11;
            tbConditionalCustomAttribute12.Text = group.ConditionalCustomAttribute12;
            tbConditionalCustomAttribute13.Text = group.ConditionalCustomAttribute13;
            tbConditionalCustomAttribute14.Text = group.ConditionalCustomAttribute14;
            tbConditionalCustomAttribute15.Text = group.ConditionalCustomAttribute15;
        }

        private void CreateDynamicDistributionList()
        {
            // A failed server-side validator stops creation before any service call.
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                // The checks run in order (display name, then email, then recipient types), and
                // the first failure shows its warning and stops. The same recipient-existence call
                // is used for both the name and the address.
                if (IsRecipientExists(txtDisplayName.Text.Trim()))
                {
                    messageBox.ShowWarningMessage(RecipientDisplayNameAlreadyExistMessageKey);
                    return;
                }

                if (IsRecipientExists(emailAddress.Email.Trim()))
                {
                    messageBox.ShowWarningMessage(EmailAddressAlreadyExistMessageKey);
                    return;
                }

                // With "custom" selected but no checkbox ticked, GetIncludeRecipientsValue would
                // send "None"; this check blocks that before anything is sent.
                if (rbCustomRecipientTypes.Checked && GetCheckedCustomRecipientTypes().Count == 0)
                {
                    messageBox.ShowWarningMessage(CreateDynamicDistributionGroupRequiredCustomRecipientTypeMessageKey);
                    return;
                }

                var essentials = GetDynamicDistributionGroup();
                var result = ES.Services.ExchangeServer.CreateDynamicDistributionGroup(PanelRequest.ItemID, essentials);
                // An empty or whitespace result means the group was not created.
                if (string.IsNullOrWhiteSpace(result))
                {
                    messageBox.ShowErrorMessage(CreateDynamicDistributionGroupMessageKey);
                    return;
                }

                // This code is shown as a result message and the redirect is skipped, so the user
                // stays on the form.
                if (result == ExchangeEmailAddressPolicyIsNotAppliedResultCode.ToString())
                {
                    messageBox.ShowResultMessage(ExchangeEmailAddressPolicyIsNotAppliedResultCode);
                    return;
                }

                RedirectToDynamicDistributionGroups();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessageWithExtractingFromServerException(CreateDynamicDistributionGroupMessageKey, ex);
            }
        }

        private void UpdateDynamicDistributionList(bool redirectToMainGroupsPage = false)
        {
            if (!Page.IsValid)
            {
                return;
            }

            try
            {

                // Looks the group up by the new display name. If it resolves to a different group,
                // the rename would clash. For example, renaming group A to the name of group B
                // returns B, whose Id differs from A's, so a warning is shown.
                var existingGroup = ES.Services.ExchangeServer.GetDynamicDistributionGroup(PanelRequest.ItemID, txtDisplayName.Text.Trim());
                if (existingGroup != null && existingGroup.Id != DynamicDistributionGroupId)
                {
                    messageBox.ShowWarningMessage(RecipientDisplayNameAlreadyExistMessageKey);
                    return;
                }

                // Only when no dynamic group matched is the wider recipient check run, so keeping
                // this group's own name passes, while a name used by another kind of recipient is
                // rejected.
                if (existingGroup == null && IsRecipientExists(txtDisplayName.Text.Trim()))
                {
                    messageBox.ShowWarningMessage(RecipientDisplayNameAlreadyExistMessageKey);
                    return;
                }

                if (rbCustomRecipientTypes.Checked && GetCheckedCustomRecipientTypes().Count == 0)
                {
                    messageBox.ShowWarningMessage(CreateDynamicDistributionGroupRequiredCustomRecipientTypeMessageKey);
                    return;
                }

                // The object built from the form carries no identifier, so both Id and Identity
                // are filled from the request GUID before the update.
                var essentials = GetDynamicDistributionGroup();
                essentials.Id = DynamicDistributionGroupId;
                essentials.Identity = DynamicDistributionGroupId.ToString();
                var result = ES.Services.ExchangeServer.UpdateDynamicDistributionGroup(PanelRequest.ItemID, essentials);

                // The update reports only success or failure, with no code to show.
                if (!result)
                {
                    messageBox.ShowErrorMessage(UpdateDynamicDistributionGroupMessageKey);
                    return;
                }

                if (redirectToMainGroupsPage)
                {
                    RedirectToDynamicDistributionGroups();
                    return;
                }

                // BindForm does not rerun on postbacks, so the title is refreshed here to show the
                // possibly renamed group.
                locTitle.Text = string.Format(GetLocalizedString("locTitleEdit.Text"), txtDisplayName.Text.Trim());
                messageBox.ShowSuccessMessage(UpdateDynamicDistributionGroupMessageKey);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessageWithExtractingFromServerException(UpdateDynamicDistributionGroupMessageKey, ex);
            }
        }

        /// <summary>
        /// Copies the controls into a new group with all text trimmed. Name and DisplayName both
        /// come from the display name box, and the email is read even in edit mode, where its block
        /// is hidden.
        /// </summary>
        private ExchangeDynamicDistributionGroup GetDynamicDistributionGroup()
        {
            return new ExchangeDynamicDistributionGroup
            {
                Name = txtDisplayName.Text.Trim(),
                DisplayName = txtDisplayName.Text.Trim(),
                Alias = txtAlias.Text.Trim(),
                PrimaryEmailAddress = emailAddress.Email.Trim(),
                Notes = txtNotes.Text.Trim(),
                IncludedRecipients = GetIncludeRecipientsValue(),
                ManagedBy = GetSelectedOwnerAccountName(),
                HiddenFromAddressListsEnabled = scbHiddenFromAddressListsEnabled.Checked,
                ConditionalStateOrProvince = tbConditionalStateOrProvince.Text.Trim(),
                ConditionalCompany = tbConditionalCompany.Text.Trim(),
                ConditionalDepartment = tbConditionalDepartment.Text.Trim(),
                ConditionalCustomAttribute1 = tbConditionalCustomAttribute1.Text.Trim(),
                ConditionalCustomAttribute2 = tbConditionalCustomAttribute2.Text.Trim(),
                ConditionalCustomAttribute3 = tbConditionalCustomAttribute3.Text.Trim(),
                ConditionalCustomAttribute4 = tbConditionalCustomAttribute4.Text.Trim(),
                ConditionalCustomAttribute5 = tbConditionalCustomAttribute5.Text.Trim(),
                ConditionalCustomAttribute6 = tbConditionalCustomAttribute6.Text.Trim(),
                ConditionalCustomAttribute7 = tbConditionalCustomAttribute7.Text.Trim(),
                ConditionalCustomAttribute8 = tbConditionalCustomAttribute8.Text.Trim(),
                ConditionalCustomAttribute9 = tbConditionalCustomAttribute9.Text.Trim(),
                ConditionalCustomAttribute10 = tbConditionalCustomAttribute10.Text.Trim(),
                ConditionalCustomAttribute11 = tbConditionalCustomAttribute11.Text.Trim(),
                ConditionalCustomAttribute12 = tbConditionalCustomAttribute12.Text.Trim(),
                ConditionalCustomAttribute13 = tbConditionalCustomAttribute13.Text.Trim(),
                ConditionalCustomAttribute14 = tbConditionalCustomAttribute14.Text.Trim(),
                ConditionalCustomAttribute15 = tbConditionalCustomAttribute15.Text.Trim()
            };
        }

        /// <summary>
        /// Examples: the All radio gives "All"; ticking Mail users and Mail contacts gives
        /// "MailUsers,MailContacts"; custom with nothing ticked gives "None".
        /// </summary>
        private string GetIncludeRecipientsValue()
        {
            if (rbAllRecipientTypes.Checked)
            {
                return ExchangeDynamicDistributionGroupRecipientsType.All.ToString();
            }

            var checkedCustomRecipientTypes = GetCheckedCustomRecipientTypes();
            if (checkedCustomRecipientTypes.Count == 0)
            {
                return ExchangeDynamicDistributionGroupRecipientsType.None.ToString();
            }

            // Entries follow the fixed checkbox order from GetCheckedCustomRecipientTypes, not the
            // order in which the user ticked them.
            return String.Join(",", checkedCustomRecipientTypes.Select(x => x.ToString()));
        }

        /// <summary>
        /// Collects the ticked checkboxes in a fixed order: mailbox users, mail users, resources,
        /// mail contacts, then mail groups; the list is empty when none are ticked.
        /// </summary>
        private System.Collections.Generic.List<ExchangeDynamicDistributionGroupRecipientsType> GetCheckedCustomRecipientTypes()
        {
            var result = new System.Collections.Generic.List<ExchangeDynamicDistributionGroupRecipientsType>();
            if (scbRecipientTypeMailboxUsers.Checked)
            {
                result.Add(ExchangeDynamicDistributionGroupRecipientsType.MailboxUsers);
            }
            if (scbRecipientTypeMailUsers.Checked)
            {
                result.Add(ExchangeDynamicDistributionGroupRecipientsType.MailUsers);
            }
            if (scbRecipientTypeResources.Checked)
            {
                result.Add(ExchangeDynamicDistributionGroupRecipientsType.Resources);
            }
            if (scbRecipientTypeMailContacts.Checked)
            {
                result.Add(ExchangeDynamicDistributionGroupRecipientsType.MailContacts);
            }
            if (scbRecipientTypeMailGroups.Checked)
            {
                result.Add(ExchangeDynamicDistributionGroupRecipientsType.MailGroups);
            }

            return result;
        }

        /// <summary>
        /// Reverses GetIncludeRecipientsValue. For example, "MailboxUsers,Resources" parses to two
        /// types, selects the custom radio and ticks those two boxes.
        /// </summary>
        private void SetIncludeRecipientsValue(string includeRecipients)
        {
            var recipientTypes = includeRecipients.Split(',');
            if (recipientTypes.Length == 0)
            {
                return;
            }

            var result = new System.Collections.Generic.List<ExchangeDynamicDistributionGroupRecipientsType>();
            foreach (var recipientType in recipientTypes)
            {
                ExchangeDynamicDistributionGroupRecipientsType resultExchangeDynamicDistributionGroupRecipientsType;
                // Entries that do not parse as a recipient type are skipped silently.
                if (Enum.TryParse(recipientType, out resultExchangeDynamicDistributionGroupRecipientsType))
                {
                    result.Add(resultExchangeDynamicDistributionGroupRecipientsType);
                }
            }

            // If All appears anywhere in the list, the All radio wins and every other entry is
            // ignored.
            var isAll = result.Any(x => x == ExchangeDynamicDistributionGroupRecipientsType.All);
            if (isAll)
            {
                rbAllRecipientTypes.Checked = true;
                return;
            }

            // Any other outcome selects custom, including "None", which leaves every box unticked.
            rbAllRecipientTypes.Checked = false;
            rbCustomRecipientTypes.Checked = true;

            // Boxes are only ever set to checked here, never cleared, so this relies on being
            // called on a freshly loaded form.
            if (result.Any(x => x == ExchangeDynamicDistributionGroupRecipientsType.MailboxUsers))
            {
                scbRecipientTypeMailboxUsers.Checked = true;
            }

            if (result.Any(x => x == ExchangeDynamicDistributionGroupRecipientsType.MailUsers))
            {
                scbRecipientTypeMailUsers.Checked = true;
            }

            if (result.Any(x => x == ExchangeDynamicDistributionGroupRecipientsType.Resources))
            {
                scbRecipientTypeResources.Checked = true;
            }

            if (result.Any(x => x == ExchangeDynamicDistributionGroupRecipientsType.MailContacts))
            {
                scbRecipientTypeMailContacts.Checked = true;
            }

            if (result.Any(x => x == ExchangeDynamicDistributionGroupRecipientsType.MailGroups))
            {
                scbRecipientTypeMailGroups.Checked = true;
            }
        }

        /// <summary>
        /// Returns null when no owner is selected, and that null becomes the group's ManagedBy.
        /// </summary>
        private string GetSelectedOwnerAccountName()
        {
            return ddlOwner.SelectedItem?.AccountName;
        }

        /// <summary>
        /// Pre-selects the owner picker from a stored account name. A blank name is skipped;
        /// otherwise the item's User accounts are searched.
        /// </summary>
        private void SetSelectedOwnerAccountName(string ownerAccountName)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(ownerAccountName))
                {
                    return;
                }

                // The match ignores case and surrounding spaces, so a stored "JSmith " matches the
                // account "jsmith"; the first match wins.
                var owner = ES.Services.ExchangeServer
                    .GetAccounts(PanelRequest.ItemID, ExchangeAccountType.User)
                    .Where(x => x.AccountName.ToUpper().Trim() == ownerAccountName.ToUpper().Trim())
                    .FirstOrDefault();

                if (owner != null)
                {
                    // The picker receives a new account object carrying only the matched account
                    // name.
                    ddlOwner.PreSelectedItem = new ExchangeAccount
                    {
                        AccountName = owner.AccountName
                    };
                }
            }
            catch
            {
                // ignored
            }
        }

        private void RedirectToDynamicDistributionGroups()
        {
            // Returns to the dynamic distribution lists page, passing the current item ID and the
            // package ID as SpaceID.
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "dynamic_distribution_lists", "SpaceID=" + PanelSecurity.PackageId));
        }

        /// <summary>
        /// Asks the service whether any recipient already has this identity; callers pass either a
        /// display name or an email address.
        /// </summary>
        private bool IsRecipientExists(string identity)
        {
            return ES.Services.ExchangeServer.CheckRecipientExist(PanelRequest.ItemID, identity.Trim());
        }
    }
}

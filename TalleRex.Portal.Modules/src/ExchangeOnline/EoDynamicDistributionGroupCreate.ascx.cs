/*
 * Code-behind for a portal page that creates a new Exchange Online dynamic distribution group or
 * edits an existing one, depending on whether the request carries a group id. On the first load,
 * BindForm switches the visible buttons and sections for the mode and, when editing, fills every
 * control from the group fetched through ES.Services.ExchangeOnline. Create and update both check
 * the form first, then build one group object from the controls with GetDynamicDistributionGroup
 * and send it to the service. The included recipient types travel as a comma-joined string that
 * GetIncludeRecipientsValue writes and SetIncludeRecipientsValue reads back into the radio buttons
 * and checkboxes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.ExchangeOnlineServices;

namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoDynamicDistributionGroupCreate : TalleRexModuleBase
    {
        #region MessageKeys

        #region Create dynamic distribution list

        /// <summary>
        /// Resource keys passed to messageBox; the create and update keys serve both as error text
        /// and, for update, as the success text.
        /// </summary>
        private const string CreateDynamicDistributionGroupMessageKey = "EO_CREATE_DYNAMIC_DISTRIBUTION_GROUP";
        private const string UpdateDynamicDistributionGroupMessageKey = "EO_UPDATE_DYNAMIC_DISTRIBUTION_GROUP";
        private const string CreateDynamicDistributionGroupRequiredCustomRecipientTypeMessageKey = "EO_CREATE_DYNAMIC_DISTRIBUTION_GROUP_REQUIRED_CUSTOM_RECIPIENT_TYPE";
        private const string RecipientDisplayNameAlreadyExistMessageKey = "EO_RECIPIENT_DISPLAY_NAME_ALREADY_EXIST";
        private const string EmailAddressAlreadyExistMessageKey = "EO_EMAIL_ADDRESS_ALREADY_EXIST";

        #endregion

        #endregion

        #region Properties
        /// <summary>
        /// Group id read from the request; it is the only thing that separates edit mode from
        /// create mode and also becomes the Id and Identity sent on update.
        /// </summary>
        private Guid DynamicDistributionGroupId
        {
            get { return PanelRequest.GetGuid("DynamicDistributionGroupId"); }
        }

        private bool IsEditMode
        {
            get
            {
                // A request with no usable id yields Guid.Empty here, so the page opens as a blank
                // create form.
                return DynamicDistributionGroupId != Guid.Empty;
            }
        }
        #endregion


        #region PageLoad

        /// <summary>
        /// Binding is left to BindForm, which returns early on postbacks so values the user typed
        /// are not overwritten by the stored group before a button handler reads them.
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
            // Same update path as btnUpdate, but it leaves the page afterwards instead of showing
            // a success message.
            UpdateDynamicDistributionList(true);
        }

        protected void btnClose_Click(object sender, EventArgs e)
        {
            RedirectToDynamicDistributionGroups();
        }
        #endregion

        private void BindForm()
        {
            if (IsPostBack)
                return;

            // In edit mode the create button is hidden and the update buttons stay; in create mode
            // the reverse, so only one path can be reached from the form.
            if (IsEditMode)
            {
                editTabsSection.Visible = true;
                btnCreate.Visible = false;
                emailAddressBlock.Visible = false; //email address not use on edit

                // The group is looked up by its id string within the current item; the title is
                // then formatted with its display name.
                ExchangeOnlineDynamicDistributionGroup group = ES.Services.ExchangeOnline.GetExchangeOnlineDynamicDistributionGroup(PanelRequest.ItemID, DynamicDistributionGroupId.ToString());
                locTitle.Text = string.Format(GetLocalizedString("locTitleEdit.Text"), group.DisplayName);

                BindDynamicDistributionGroup(group);
            }
            else
            {
                editTabsSection.Visible = false;
                btnUpdate.Visible = false;
                btnUpdateAndExit.Visible = false;
                emailAddressBlock.Visible = true;

                //Translate title
                locTitle.Text = GetLocalizedString("locTitle.Text");
            }
        }

        /// <summary>
        /// Copies the stored group into the controls; the recipient type string and the owner each
        /// need their own lookup or parsing, the rest map one field to one control.
        /// </summary>
        private void BindDynamicDistributionGroup(ExchangeOnlineDynamicDistributionGroup group)
        {
            txtDisplayName.Text = group.DisplayName;
            txtAlias.Text = group.Alias;
            txtNotes.Text = group.Notes;
            // ManagedBy is resolved into an account so the owner selector can show it; if that
            // lookup fails the selector stays empty.
            SetSelectedOwnerPrimaryEmailAddress(group.ManagedBy);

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

        /// <summary>
        /// Runs the checks in order and stops at the first one that fails: page validators, display
        /// name taken by any recipient, email address taken, then custom recipient types chosen
        /// with none ticked.
        /// </summary>
        private void CreateDynamicDistributionList()
        {
            if (!Page.IsValid)
                return;

            try
            {
                //check if group with this display name already exist
                if (GetRecipient(txtDisplayName.Text.Trim()) != null)
                {
                    messageBox.ShowWarningMessage(RecipientDisplayNameAlreadyExistMessageKey);
                    return;
                }

                //check if group with this email address already exist
                if (GetRecipient(emailAddress.Email.Trim()) != null)
                {
                    messageBox.ShowWarningMessage(EmailAddressAlreadyExistMessageKey);
                    return;
                }

                // Custom recipient types with no box ticked is refused here, so
                // GetIncludeRecipientsValue never gets to its empty-list branch on this path.
                if(rbCustomRecipientTypes.Checked && GetCheckedCustomRecipientTypes().Count == 0)
                {
                    messageBox.ShowWarningMessage(CreateDynamicDistributionGroupRequiredCustomRecipientTypeMessageKey);
                    return;
                }

                // The service returns a string; any non-blank value counts as success, while null,
                // empty or whitespace counts as failure.
                bool created = !String.IsNullOrWhiteSpace(ES.Services.ExchangeOnline.CreateExchangeOnlineDynamicDistributionGroup(PanelRequest.ItemID, GetDynamicDistributionGroup()));

                if (!created)
                {
                    messageBox.ShowErrorMessage(CreateDynamicDistributionGroupMessageKey);
                    return;
                }

                RedirectToDynamicDistributionGroups();
            }
            catch (Exception ex)
            {
                // Service exceptions are shown with the create message key, with detail taken from
                // the server exception.
                messageBox.ShowErrorMessageWithExtractingFromServerException(CreateDynamicDistributionGroupMessageKey, ex);
            }
        }

        /// <summary>
        /// The optional flag picks the ending after a successful save: redirect to the list, or
        /// stay on the page with a refreshed title and a success message.
        /// </summary>
        private void UpdateDynamicDistributionList(bool redirectToMainGroupsPage = false)
        {
            if (!Page.IsValid)
                return;

            try
            {
                // check if another group with this display name exists
                var existingRecipient = ES.Services.ExchangeOnline.GetExchangeOnlineDynamicDistributionGroup(PanelRequest.ItemID, txtDisplayName.Text.Trim());
                if (existingRecipient != null && existingRecipient.Id != DynamicDistributionGroupId) //the recipient we would like to update
                {
                    messageBox.ShowWarningMessage(RecipientDisplayNameAlreadyExistMessageKey);
                    return;
                }

                // When no dynamic group has that name, any other recipient that holds it still
                // blocks the rename; when the only match is this group, that second lookup is
                // skipped.
                if (existingRecipient == null && GetRecipient(txtDisplayName.Text.Trim()) != null)
                {
                    messageBox.ShowWarningMessage(RecipientDisplayNameAlreadyExistMessageKey);
                    return;
                }

                if (rbCustomRecipientTypes.Checked && GetCheckedCustomRecipientTypes().Count == 0)
                {
                    messageBox.ShowWarningMessage(CreateDynamicDistributionGroupRequiredCustomRecipientTypeMessageKey);
                    return;
                }

                // A fresh object is built from the form, so every field the form shows is sent,
                // including blank ones; the id from the request is then stamped on so the service
                // targets the existing group rather than the form values.
                ExchangeOnlineDynamicDistributionGroup group = GetDynamicDistributionGroup();
                group.Id = DynamicDistributionGroupId;
                group.Identity = DynamicDistributionGroupId.ToString();

                bool updated = ES.Services.ExchangeOnline.UpdateExchangeOnlineDynamicDistributionGroup(PanelRequest.ItemID, group);

                if (!updated)
                {
                    messageBox.ShowErrorMessage(UpdateDynamicDistributionGroupMessageKey);
                    return;
                }

                if (redirectToMainGroupsPage)
                {
                    RedirectToDynamicDistributionGroups();
                }
                else
                {
                    // The title is rebuilt from the saved display name so a rename shows at once
                    // without reloading the group.
                    locTitle.Text = string.Format(GetLocalizedString("locTitleEdit.Text"), txtDisplayName.Text.Trim());
                    messageBox.ShowSuccessMessage(UpdateDynamicDistributionGroupMessageKey);
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessageWithExtractingFromServerException(UpdateDynamicDistributionGroupMessageKey, ex);
            }
        }

        /// <summary>
        /// Name and DisplayName both take the display name box; all text values are trimmed before
        /// sending.
        /// </summary>
        private ExchangeOnlineDynamicDistributionGroup GetDynamicDistributionGroup()
        {
            var group = new ExchangeOnlineDynamicDistributionGroup();
            group.Name = txtDisplayName.Text.Trim();
            group.DisplayName = txtDisplayName.Text.Trim();
            group.Alias = txtAlias.Text.Trim();
            group.PrimaryEmailAddress = emailAddress.Email.Trim();
            group.Notes = txtNotes.Text.Trim();
            group.IncludedRecipients = GetIncludeRecipientsValue();
            group.ManagedBy = GetSelectedOwnerPrimaryEmailAddress();
            group.HiddenFromAddressListsEnabled = scbHiddenFromAddressListsEnabled.Checked;
            group.ConditionalStateOrProvince = tbConditionalStateOrProvince.Text.Trim();
            group.ConditionalCompany = tbConditionalCompany.Text.Trim();
            group.ConditionalDepartment = tbConditionalDepartment.Text.Trim();
            group.ConditionalCustomAttribute1 = tbConditionalCustomAttribute1.Text.Trim();
            group.ConditionalCustomAttribute2 = tbConditionalCustomAttribute2.Text.Trim();
            group.ConditionalCustomAttribute3 = tbConditionalCustomAttribute3.Text.Trim();
            group.ConditionalCustomAttribute4 = tbConditionalCustomAttribute4.Text.Trim();
            group.ConditionalCustomAttribute5 = tbConditionalCustomAttribute5.Text.Trim();
            group.ConditionalCustomAttribute6 = tbConditionalCustomAttribute6.Text.Trim();
            group.ConditionalCustomAttribute7 = tbConditionalCustomAttribute7.Text.Trim();
            group.ConditionalCustomAttribute8 = tbConditionalCustomAttribute8.Text.Trim();
            group.ConditionalCustomAttribute9 = tbConditionalCustomAttribute9.Text.Trim();
            group.ConditionalCustomAttribute10 = tbConditionalCustomAttribute10.Text.Trim();
            group.ConditionalCustomAttribute11 = tbConditionalCustomAttribute11.Text.Trim();
            group.ConditionalCustomAttribute12 = tbConditionalCustomAttribute12.Text.Trim();
            group.ConditionalCustomAttribute13 = tbConditionalCustomAttribute13.Text.Trim();
            group.ConditionalCustomAttribute14 = tbConditionalCustomAttribute14.Text.Trim();
            group.ConditionalCustomAttribute15 = tbConditionalCustomAttribute15.Text.Trim();

            return group;
        }

        /// <summary>
        /// Maps the radio and checkbox state to the string stored in IncludedRecipients. For
        /// example, with the custom option chosen and Mailbox users plus Mail contacts ticked, the
        /// result is "MailboxUsers,MailContacts".
        /// </summary>
        private string GetIncludeRecipientsValue()
        {
            if(rbAllRecipientTypes.Checked)
            {
                return ExchangeOnlineDynamicDistributionGroupRecipientsType.AllRecipients.ToString();
            }
            else
            {
                var checkedCustomRecipientTypes = GetCheckedCustomRecipientTypes();
                if (checkedCustomRecipientTypes.Count == 0)
                {
                    // Reached only when the custom option is chosen with nothing ticked; create
                    // and update both reject that state before building the group.
                    return ExchangeOnlineDynamicDistributionGroupRecipientsType.All.ToString();
                }

                // Order follows GetCheckedCustomRecipientTypes, not the order the boxes were
                // ticked.
                return string.Join(",", checkedCustomRecipientTypes.Select(x => x.ToString()));
            }
        }

        /// <summary>
        /// Checks the five boxes in a fixed order and collects the matching enum values; an empty
        /// list means no custom type is ticked.
        /// </summary>
        private List<ExchangeOnlineDynamicDistributionGroupRecipientsType> GetCheckedCustomRecipientTypes()
        {
            var checkedCustomRecipientTypes = new List<ExchangeOnlineDynamicDistributionGroupRecipientsType>();
            if (scbRecipientTypeMailboxUsers.Checked)
            {
                checkedCustomRecipientTypes.Add(ExchangeOnlineDynamicDistributionGroupRecipientsType.MailboxUsers);
            }

            if (scbRecipientTypeMailUsers.Checked)
            {
                checkedCustomRecipientTypes.Add(ExchangeOnlineDynamicDistributionGroupRecipientsType.MailUsers);
            }

            if (scbRecipientTypeResources.Checked)
            {
                checkedCustomRecipientTypes.Add(ExchangeOnlineDynamicDistributionGroupRecipientsType.Resources);
            }

            if (scbRecipientTypeMailContacts.Checked)
            {
                checkedCustomRecipientTypes.Add(ExchangeOnlineDynamicDistributionGroupRecipientsType.MailContacts);
            }

            if (scbRecipientTypeMailGroups.Checked)
            {
                checkedCustomRecipientTypes.Add(ExchangeOnlineDynamicDistributionGroupRecipientsType.MailGroups);
            }

            return checkedCustomRecipientTypes;
        }

        /// <summary>
        /// Reverse of GetIncludeRecipientsValue: tokens that do not parse as an enum name are
        /// dropped silently. For "MailboxUsers,MailContacts" the custom radio is chosen and those
        /// two boxes are ticked; any string containing AllRecipients selects the all-types radio
        /// and leaves the boxes untouched.
        /// </summary>
        private void SetIncludeRecipientsValue(string includeRecipients)
        {
            var includeRecipientsSplitted = includeRecipients.Split(',');
            if (includeRecipientsSplitted.Length == 0)
            {
                return;
            }

            var parsedRecipientTypes = new List<ExchangeOnlineDynamicDistributionGroupRecipientsType>();
            foreach (var includeRecipientStr in includeRecipientsSplitted)
            {
                ExchangeOnlineDynamicDistributionGroupRecipientsType recipientType;
                if (Enum.TryParse<ExchangeOnlineDynamicDistributionGroupRecipientsType>(includeRecipientStr, out recipientType))
                {
                    parsedRecipientTypes.Add(recipientType);
                }
            }

            if (parsedRecipientTypes.Any(x => x == ExchangeOnlineDynamicDistributionGroupRecipientsType.AllRecipients))
            {
                rbAllRecipientTypes.Checked = true;
                return;
            }

            // Both radio states are set explicitly so the custom option wins over whatever the
            // markup checks by default.
            rbAllRecipientTypes.Checked = false;
            rbCustomRecipientTypes.Checked = true;

            // Boxes are only ever set to true here, never cleared; this works because the method
            // runs only on the first load.
            if (parsedRecipientTypes.Any(x => x == ExchangeOnlineDynamicDistributionGroupRecipientsType.MailboxUsers))
            {
                scbRecipientTypeMailboxUsers.Checked = true;
            }

            if (parsedRecipientTypes.Any(x => x == ExchangeOnlineDynamicDistributionGroupRecipientsType.MailUsers))
            {
                scbRecipientTypeMailUsers.Checked = true;
            }

            if (parsedRecipientTypes.Any(x => x == ExchangeOnlineDynamicDistributionGroupRecipientsType.Resources))
            {
                scbRecipientTypeResources.Checked = true;
            }

            if (parsedRecipientTypes.Any(x => x == ExchangeOnlineDynamicDistributionGroupRecipientsType.MailContacts))
            {
                scbRecipientTypeMailContacts.Checked = true;
            }

            if (parsedRecipientTypes.Any(x => x == ExchangeOnlineDynamicDistributionGroupRecipientsType.MailGroups))
            {
                scbRecipientTypeMailGroups.Checked = true;
            }

        }

        /// <summary>
        /// Null when the owner selector has no item selected, which then goes into ManagedBy
        /// unchanged.
        /// </summary>
        private string GetSelectedOwnerPrimaryEmailAddress()
        {
            return ddlOwner.SelectedItem?.PrimaryEmailAddress;
        }

        /// <summary>
        /// The value is passed to GetAccount as the identity to look up, and only the primary email
        /// address of the account found is handed to the selector.
        /// </summary>
        private void SetSelectedOwnerPrimaryEmailAddress(string ownerDisplayName)
        {
            try
            {
                var ownerOnlineAccount = ES.Services.ExchangeOnline.GetAccount(PanelRequest.ItemID, ownerDisplayName);
                if (ownerOnlineAccount != null)
                {
                    ddlOwner.ForwardingTo = new ExchangeOnlineAccount { PrimaryEmailAddress = ownerOnlineAccount.PrimaryEmailAddress };
                }
            }
            catch
            {
            }
        }

        private void RedirectToDynamicDistributionGroups()
        {
            // Returns to the dynamic distribution list view for the same item and space, used
            // after a create, by Update and exit, and by Close.
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "eo_dynamic_distribution_lists",
                "SpaceID=" + PanelSecurity.PackageId));
        }

        /// <summary>
        /// Looks up any account or recipient by name or address in the current item; returns null
        /// both when nothing matches and when the service call throws.
        /// </summary>
        private ExchangeOnlineAccount GetRecipient(string identity)
        {
            try
            {
                return ES.Services.ExchangeOnline.GetAccount(PanelRequest.ItemID, identity.Trim());
            }
            catch
            {
                return null;
            }
        }

    }
}

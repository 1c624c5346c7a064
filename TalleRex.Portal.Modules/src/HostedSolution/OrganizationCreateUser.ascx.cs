/*
 * Renders and processes a form that creates a user in a hosted organization. On first load,
 * Page_Load reads the package context, organization statistics and enterprise server settings.
 * From these it decides which sections show (Exchange, Skype, Office 365, enterprise storage, RDS,
 * email security) and what defaults they take. On postbacks, the checked-changed handlers toggle
 * dependent rows and rebind the group picker. When the create button is clicked, CreateMailbox
 * validates the input and creates the account directly through the enterprise server. It then
 * saves the account's dates, hands every other setting to a server-side create-user task and
 * redirects to the users list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.Providers.Common;
using TalleRex.WebPortal.Code.NetIdentity.TwoFactor;
using TalleRex.WebPortal.Code.NetIdentity.TwoFactor.Providers;
using TwoFactorAuthManager = TalleRex.WebPortal.Code.NetIdentity.TwoFactor.TwoFactorAuthManager;

namespace TalleRex.Portal.HostedSolution
{
    public partial class OrganizationCreateUser : TalleRexModuleBase
    {
        private int _error;
        /// <summary>
        /// Divisor that turns the organization's enterprise storage figures into the Gb value used
        /// by the folder size validator; for example 10240 allocated minus 2048 used gives 8192 /
        /// 1024 = 8.
        /// </summary>
        private const int OneGb = 1024;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The package context is read on every request because the consumer quota check near
            // the end runs on postbacks too, not only on the first load.
            PackageContext cntx = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);

            // Defaults and visibility are set only on the first request; on postbacks the controls
            // keep the user's changes through view state, and the changed handlers adjust the
            // dependent rows.
            if (!IsPostBack)
            {
                //bind password settings
                BindPasswordSettings();

                //bind screenConnectAllowed settings
                Providers.Base.HostedSolution.OrganizationGeneralSettings settings = ES.Services.Organizations.GetOrganizationGeneralSettings(PanelRequest.ItemID);
                // When the organization already allows ScreenConnect, the per-user option is
                // hidden because there is nothing to choose.
                if (settings?.ScreenConnectAllowed == true)
                {
                    this.rowScreenConnectAllowed.Visible = false;
                }
                else
                {
                    // When settings exist, this can only be false, since the true case was handled
                    // above. Only null settings fall back to the ExchangePolicy setting of user 1,
                    // compared with the string form of true ("True").
                    this.chkScreenConnectAllowed.Checked = settings?.ScreenConnectAllowed ?? (ES.Services.Users.GetSettingsFromOtherUser(1, "ExchangePolicy")["ScreenConnectAllowed"] == true.ToString());
                }


                // A non-empty summary letter for the account prefills both notification addresses
                // with the package owner's e-mail; a missing package or user leaves them blank.
                if (!string.IsNullOrEmpty(ES.Services.Organizations.GetOrganizationUserSummuryLetter(PanelRequest.ItemID, PanelRequest.AccountID, false, false, false)?.Letter))
                {
                    PackageInfo pi = ES.Services.Packages.GetPackage(PanelSecurity.PackageId);
                    if (pi != null)
                    {
                        UserInfo user = UsersHelper.GetCachedUserById(pi.UserId);
                        if (user != null)
                        {
                            sendWelcomeUserEmail.Text = user.Email;
                            sendEmailSetupInstructions.Text = user.Email;
                        }
                    }
                }

                //space settings
                chkSendWelcomeUserLetter.Checked = Utils.CheckQouta(Quotas.HOSTEDSOLUTION_SENDNEWUSERWELCOMELETTER, cntx);
                // Both letter checkboxes start from space quotas, so a package whose quota is off
                // starts with sending unchecked.
                chkSendEmailSetupInstrustions.Checked = Utils.CheckQouta("Exchange2013.SendMailboxSetupLetter", cntx);

                // Binding an empty OrganizationUser makes the detail control start blank.
                userDetail.BindUser(new Providers.Base.HostedSolution.OrganizationUser(), false);

                //bind office 365 licenses
                bool isOffice365 = cntx.Groups.ContainsKey("MicrosoftOnlineServices");
                bool allocationSuccess = Code.Helpers.MosHelper.IsO365SettingsSetUp(PanelRequest.ItemID);
                OrganizationStatistics stats = PackagesHelper.GetCachedOrgStatistics(PanelRequest.ItemID);
                // Office 365 options appear only when the package has the service group and the
                // organization's O365 settings are set up. The user checkbox then shows only while
                // seats remain, where -1 means unlimited: with 5 allocated and 5 used it is
                // hidden, with 4 used it shows.
                if (isOffice365 && allocationSuccess)
                {
                    //users
                    chkO365User.Visible =
                        stats.AllocatedO365Users == -1
                        || stats.O365Users < stats.AllocatedO365Users;

                    InitDdlLicenses();
                }

                //bind verify enterprise storage quota
                if (cntx.Groups.ContainsKey(ResourceGroups.EnterpriseStorage))
                {
                    // An allocation of -1 means unlimited, so no maximum is computed for the
                    // folder size.
                    if (stats.AllocatedEnterpriseStorageSpace != -1)
                    {
                        // Remaining space is allocation minus usage divided by OneGb; for example
                        // 5120 allocated and 1024 used give 4. An over-used allocation gives a
                        // negative figure, which is clamped to 0 and rounded for the validator
                        // maximum, while the message shows the unclamped, unrounded value.
                        decimal availableSpace = ((decimal)stats.AllocatedEnterpriseStorageSpace - (decimal)stats.UsedEnterpriseStorageSpace) / OneGb;
                        valRangeCreateFolderSize.MaximumValue = Math.Round(Math.Max(availableSpace, decimal.Zero)).ToString(System.Globalization.CultureInfo.InvariantCulture);
                        valRangeCreateFolderSize.ErrorMessage = string.Format("The quota you've entered exceeds the available quota for organization ({0} Gb)", availableSpace);
                    }
                }
                else
                {
                    // Without the enterprise storage group, both the personal folder heading and
                    // its panel are hidden.
                    this.secPersonalFolders.Visible = false;
                    this.PersonalFoldersPanel.Visible = false;
                }


                // These two checks only switch the Exchange and Skype sections on; nothing here
                // hides them for packages that lack the group.
                if (cntx.Groups.ContainsKey(ResourceGroups.Exchange))
                {
                    this.chkMailboxUser.Visible = true;
                    this.secExchange.Visible = true;
                }
                if (cntx.Groups.ContainsKey(ResourceGroups.Lync))
                {
                    this.chkSkypeFBUser.Visible = true;
                    this.secSkype.Visible = true;
                }
                // The exclude-from-report option only matters when the organization requires a
                // manager, matching the manager check in CreateMailbox.
                if (!ES.Services.Organizations.CheckRequiredManager(PanelRequest.ItemID))
                {
                    this.rowExcludeFromUsersWithoutManagerReport.Visible = false;
                }
                //bind Rds Collections verify rds users quota
                bool isAllowedCreateRdsUser = cntx.Quotas.ContainsKey(Quotas.RDS_USERS)
                                          && (stats.AllocatedRdsUsers == -1
                                              || stats.CreatedRdsUsers < stats.AllocatedRdsUsers);
                secRdsCollections.Visible = isAllowedCreateRdsUser;
                RdsCollectionsPanel.Visible = isAllowedCreateRdsUser;

                // Exchange 2013 specific
                SetMailboxArchivingVisibility();

                BindTwoFactorDropDownList();

                BindEmailSignatureDropDown();

                BindEmailSecurityData();
            }

            // Runs on every request. Unless the consumer quota is allocated as 1, the subscriber
            // number label, text box and required validator are switched off, so the hidden field
            // cannot fail page validation.
            if (cntx.Quotas.ContainsKey(Quotas.EXCHANGE2007_ISCONSUMER)
                && cntx.Quotas[Quotas.EXCHANGE2007_ISCONSUMER].QuotaAllocatedValue != 1)
            {
                locSubscriberNumber.Visible = txtSubscriberNumber.Visible = valRequireSubscriberNumber.Enabled = false;
            }

            // Postbacks do not keep an inline style, so the display state of the folder panel, and
            // whether its size is required, are rebuilt from the radio button on each request.
            panelCreateNewPersonalFolder.Attributes.Add("style", rbtnCreateNewFolder.Checked ? "display:block" : "display:none");
            valRequireCreateFolderSize.Enabled = rbtnCreateNewFolder.Checked;
        }

        /// <summary>
        /// Fills the two-factor list with every provider except GoogleCode, sorted by key and shown
        /// by localized name. A "None" entry is put first only when the organization does not
        /// require two-factor. CreateMailbox turns "None" into null before sending.
        /// </summary>
        private void BindTwoFactorDropDownList()
        {
            ddlTwoFactorProvider.DataTextField = "Name";
            ddlTwoFactorProvider.DataValueField = "Value";

            var    possibleProviders = new TwoFactorAuthManager().GetAllTwoFactorProviders().Where(o => o.Key != "GoogleCode")
                                                                 .OrderBy(p => p.Key).Select(p => new {
                                                                                                          Name  = PortalUtils.GetSharedLocalizedString("TalleRex", "TwoFactor." + p.Key),
                                                                                                          Value = p.Key
                                                                                                      }).ToList();

            bool isMembershipTwoFactorRequired = ES.Services.Organizations.GetTwoFactorRequired();
            if (!isMembershipTwoFactorRequired)
            {
                possibleProviders.Insert(0, new {
                    Name  = PortalUtils.GetSharedLocalizedString("TalleRex", "TwoFactor.NoneCode"),
                    Value = "None"
                });
            }
            ddlTwoFactorProvider.DataSource = possibleProviders;
            ddlTwoFactorProvider.DataBind();

            // Preselects the server's default provider only when two-factor is mandatory;
            // otherwise the first item, None, stays selected.
            if (isMembershipTwoFactorRequired)
                ddlTwoFactorProvider.SelectedValue = ES.Services.Organizations.GetTwoFactorRequiredDefault();
        }

        /// <summary>
        /// Unchecks archiving and hides its row on every call. The row is then shown only if the
        /// mailbox checkbox is on and the selected plan exists and enables archiving, so changing
        /// the plan or unchecking the mailbox clears any earlier archiving choice.
        /// </summary>
        private void SetMailboxArchivingVisibility()
        {
            chkEnableArchiving.Checked = false;
            ArchivingMailboxRow.Visible = false;
            if (chkMailboxUser.Checked)
            {
                int selectedId = -1;
                // TryParse writes 0 on failure, so an empty or non-numeric plan id requests plan
                // 0, not -1.
                Int32.TryParse(mailboxPlanSelector.MailboxPlanId, out selectedId);
                Providers.HostedSolution.ExchangeMailboxPlan selectedplan = ES.Services.ExchangeServer.GetExchangeMailboxPlan(PanelRequest.ItemID, selectedId);
                if (selectedplan != null)
                    ArchivingMailboxRow.Visible = selectedplan.EnableArchiving;
                
            }
        }

        /// <summary>
        /// Lists only O365 offers whose quota is not exhausted. The value strips the "Mos.O."
        /// prefix from the quota name and becomes the offer id used by GetO365ResourceGroups and
        /// the task; the text strips ", seats" from the description.
        /// </summary>
        private void InitDdlLicenses()
        {
            OrganizationStatistics orgStats = PackagesHelper.GetCachedOrgStatistics(PanelRequest.ItemID);
            List<QuotaValueInfo> licensesData = orgStats.O365Offers.Where(x => x.QuotaExhausted == false).ToList();

            var licenses = licensesData
                .Select(z => new
                {
                    Value = z.QuotaName.Replace("Mos.O.", ""),
                    Text = z.QuotaDescription.Replace(", seats", ""),
                })
                .ToList();

            ddlLicenses.DataSource = licenses;
            ddlLicenses.DataValueField = "Value";
            ddlLicenses.DataTextField = "Text";
            ddlLicenses.DataBind();
        }

        /// <summary>
        /// Applies the organization's password policy to the password control. A null result shows
        /// UNABLETOLOADPASSWORDSETTINGS and leaves the policy unset, but page loading goes on.
        /// </summary>
        private void BindPasswordSettings()
        {
            Providers.Base.HostedSolution.OrganizationPasswordSettings settings = ES.Services.Organizations.GetOrganizationPasswordSettings(PanelRequest.ItemID);
            if (settings != null)
            {
                this.password.SetUserPolicy(settings);
            }
            else
            {
                this.messageBox.ShowErrorMessage("UNABLETOLOADPASSWORDSETTINGS");
            }
        }

        protected void btnCreate_Click(object sender, EventArgs e)
        {
            //create mailbox
            CreateMailbox();
        }

        /// <summary>
        /// The checks run in order, and each failure shows a message and returns before anything is
        /// created: page validators, SMS needing a mobile phone, manager, service level, license
        /// country, then personal folder quota. After that the account is created, its dates saved
        /// and the rest queued as a task. The account already exists when the task is queued, so a
        /// task failure leaves it in place.
        /// </summary>
        private void CreateMailbox()
        {
            if (!Page.IsValid)
                return;

            // The SMS provider needs the mobile number, so choosing it with an empty mobile phone
            // is refused.
            if (string.IsNullOrEmpty(userDetail.MobilePhone) && ddlTwoFactorProvider.SelectedValue == TwoFactorAuthManager.GetDefaultProviderName<SmsTokenProvider>() )
            {
                messageBox.ShowErrorMessage(this.GetLocalizedString("MobilePhoneRequired.Error"));
                return;
            }

            EnterpriseServer.Base.HostedSolution.OrganizationLocation location = ES.Services.Organizations.GetOrganizationLocation(PanelRequest.ItemID, userDetail.Location);
            // A manager is demanded only when the organization requires one, the user is not
            // excluded from the report, and the chosen location is missing or not exempt; an empty
            // string counts as no manager.
            if (ES.Services.Organizations.CheckRequiredManager(PanelRequest.ItemID) && !chkExcludeFromUsersWithoutManagerReport.Checked)
            {
                if (location == null || !location.ExcludeFromManagerRequirement)
                {
                    if (userDetail.Manager == "")
                    {
                        this.messageBox.ShowErrorMessage("Manager is required");
                        return;
                    }
                }
            }

            // The step text grows with each stage reached ("start, password, CreateUser") and is
            // shown by the outer catch to tell how far creation got.
            string step = "start";

            try
            {
                // Stops the group picker from clearing its selection while the request runs, so
                // PrepareGroupsForAdding still sees it; the finally block turns it back on
                // whichever way the method exits.
                this.groups.AutoResetSelection = false;

                if (ES.Services.Organizations.CheckIsServiceLevelRequired(PanelRequest.ItemID) && this.userDetail.ServiceLevel == 0)
                {
                    this.messageBox.ShowErrorMessage("SERVICE_LEVEL_REQUIRED");
                    return;
                }

                // A checked O365 user with a selected offer is refused when no country is given.
                if (string.IsNullOrEmpty(this.userDetail.Country) && !string.IsNullOrEmpty(this.ddlLicenses.SelectedValue) && this.chkO365User.Checked)
                {
                    this.messageBox.ShowErrorMessage("MOS_ADD_O365_LICENSE_TO_USER_COUNTRY");
                    return;
                }

                if (rbtnCreateNewFolder.Checked)
                {
                    // The personal folder quota is checked before the account exists, so a folder
                    // that cannot be made does not leave a new user behind.
                    ResultObject result = ExchangeServer.OrganizationUserPersonalFolder.QuotaCheck();
                    if (!result.IsSuccess)
                    {
                        this.messageBox.ShowMessage(result, "ENTERPRISE_STORAGE_CREATE_PERSONAL_FOLDER", "Personal Folder");
                        return;
                    }
                }

                //generate password if required
                step += ", password";
                string password = this.password.Password;
                // When the password is to be requested from the user, the typed value is replaced
                // by a generated 16-character password with at least 3 non-alphanumeric
                // characters. The same value then goes to both CreateUser and the task.
                if (this.sendToControl.IsRequestSend)
                {
                    password = System.Web.Security.Membership.GeneratePassword(16, 3);
                }

                // create account
                step += ", CreateUser";

                // CreateUser returns the new account id or a negative result code; a two-factor
                // choice of "None" is sent as null.
                int accountId = ES.Services.Organizations.CreateUser(PanelRequest.ItemID,
                    txtDisplayName.Text.Trim(),
                    this.email.AccountName.ToLower(),
                    this.email.DomainName.ToLower(),
                    password,
                    this.txtAlternateEmail.Text.Trim(),
                    this.txtSubscriberNumber.Text.Trim(),
                    false,
                    this.sendWelcomeUserEmail.Text,
                    chkO365User.Checked,
                    ddlTwoFactorProvider.SelectedValue == "None" ? null : ddlTwoFactorProvider.SelectedValue,
                    chkScreenConnectAllowed.Checked,
                    userDetail.DefaultDeviceProfileId
                );



                // A negative id is an error code shown through ShowResultMessage, and nothing more
                // is saved.
                if (accountId < 0)
                {
                    this.messageBox.ShowResultMessage(accountId);
                    return;
                }

                // Save birthdate and HireDateTime
                ES.Services.Organizations.AddOrUpdateOrganizationUserDateProperty(accountId, UserProperty.BirthDate, userDetail.BirthDate);
                // Dates are written straight after creation, outside the task. In the task data
                // below: plan ids use Convert.ToInt32, so a non-numeric id throws into the outer
                // catch. The signature id is sent only for mailbox users, and (None) sends 0.
                // LyncUserPlanId is 0 when Skype is off. Folder size is parsed with decimal.Parse
                // in the current culture, and is 0 without a new folder. Remote AD is allowed only
                // when no remote device is chosen. OfferIds holds one entry, which is empty when
                // no offer is selected.
                ES.Services.Organizations.AddOrUpdateOrganizationUserDateProperty(accountId, UserProperty.HireDate, userDetail.HireDate);

                //create mailbox task
                CreateUserTaskExecuteDataModel taskData = new CreateUserTaskExecuteDataModel
                {
                    PackageId = PanelSecurity.PackageId,
                    ItemId = PanelRequest.ItemID,
                    AccountId = accountId,
                    DisplayName = txtDisplayName.Text.Trim(),
                    AccountName = email.AccountName.ToLower(),
                    DomainName = email.DomainName.ToLower(),
                    PasswordString = password,
                    AlternateEmail = txtAlternateEmail.Text.Trim(),
                    SubscruberNumber = txtSubscriberNumber.Text.Trim(),
                    IsSendWelcomeUserLetter = chkSendWelcomeUserLetter.Checked,
                    SendWelcomeUserEmail = sendWelcomeUserEmail.Text,
                    TwoFactorProvider = ddlTwoFactorProvider.SelectedValue == "None" ? null : this.ddlTwoFactorProvider.SelectedValue,
                    IsMailboxUser = chkMailboxUser.Checked,
                    IsSendEmailSetupInstructions = chkSendEmailSetupInstrustions.Checked,
                    SendEmailSetupInstructions = sendEmailSetupInstructions.Text,
                    MailboxPlanId = string.IsNullOrWhiteSpace(mailboxPlanSelector.MailboxPlanId) ? (int?)null : Convert.ToInt32(mailboxPlanSelector.MailboxPlanId),
                    ArchivingMailboxPlanId = string.IsNullOrWhiteSpace(archivingMailboxPlanSelector.MailboxPlanId) ? (int?)null : Convert.ToInt32(archivingMailboxPlanSelector.MailboxPlanId),
                    EnableArchiving = chkEnableArchiving.Checked,
                    FirstName = txtFirstName.Text.Trim(),
                    LastName = txtLastName.Text.Trim(),
                    Initials = txtInitials.Text.Trim(),
                    BusinessPhone = Code.Helpers.PhoneNumberFormattingHelper.FormatForStoring(userDetail.BusinessPhone, userDetail.Country),
                    FaxPhone = Code.Helpers.PhoneNumberFormattingHelper.FormatForStoring(userDetail.Fax, userDetail.Country),
                    MobilePhone = Code.Helpers.PhoneNumberFormattingHelper.FormatForStoring(userDetail.MobilePhone, userDetail.Country),
                    IsUserMustChangePassword = chkUserMustChangePassword.Checked,
                    IsPasswordNeverExpire = chkPasswordNeverExpires.Checked,
                    IsExcludeFromUsersWithoutManagerReport = this.chkExcludeFromUsersWithoutManagerReport.Checked,
                    Address = userDetail.Address,
                    City = userDetail.City,
                    State = userDetail.State,
                    Zip = userDetail.Zip,
                    Country = userDetail.Country,
                    JobTitle = userDetail.JobTitle,
                    Company = userDetail.Company,
                    Department = userDetail.Department,
                    Office = userDetail.Office,
                    Manager = userDetail.Manager,
                    HomePhone = userDetail.HomePhone,
                    Pager = userDetail.Pager,
                    WebPage = userDetail.WebPage,
                    ServiceLevel = userDetail.ServiceLevel,
                    Vip = userDetail.Vip,
                    Location = userDetail.Location,
                    EmailSignatureId = int.TryParse(this.ddlEmailSignature.SelectedValue, out int signatureId) && chkMailboxUser.Checked ? signatureId : (int?)null,

                    Groups = this.PrepareGroupsForAdding(),
                    CreateInRemoteAdDeviceId = userDetail.RemoteAdDeviceId,
                    IsRemoteAdAllowed = userDetail.RemoteAdDeviceId is null && userDetail.GetIsRemoteAdAllowed(),
                    NewRemoteAdMappedUsers = userDetail.GetRemoteAdSelectedAccounts(),

                    IsSendPasswordRequestEmail = this.sendToControl.SendEmail,
                    IsSendPasswordRequestMobile = this.sendToControl.SendMobile,
                    SendPasswordRequestEmail = this.sendToControl.Email,
                    SendPasswordRequestMobile = this.sendToControl.Mobile,

                    IsO365User = this.chkO365User.Checked,
                    OfferIds = new[] { this.ddlLicenses.SelectedValue },

                    SelectedUser = PanelSecurity.SelectedUser,
                    OnlineGroups = this.PrepareOnlineGroupsForAdding(),

                    SkypeFBUserChecked = this.chkSkypeFBUser.Checked,
                    LyncUserPlanId = this.chkSkypeFBUser.Checked && !string.IsNullOrWhiteSpace(this.LyncPlanSelector.planId) ? Convert.ToInt32(this.LyncPlanSelector.planId) : 0,
                    IsNeedSetPersonalFolder = this.rbtnCreateNewFolder.Checked,
                    PersonalFolderName = txtDisplayName.Text.Trim(),
                    DriverLetter = this.createDriveLetter.DriveLetter,
                    PersonalFolderSize = this.rbtnCreateNewFolder.Checked && !string.IsNullOrWhiteSpace(this.txtCreateFolderSize.Text) ? decimal.Parse(this.txtCreateFolderSize.Text) : decimal.Zero,
                    CreateQuotaSoft = this.rbtnCreateQuotaSoft.Checked,
                    RdsCollections = this.rdsCollections.GetSelectedCollections()
                };

                // Email security values are copied only for mailbox users; the frequency list's
                // value is converted to the enum, and other users keep the model's defaults.
                if (chkMailboxUser.Checked)
                {
                    taskData.EnableEmailSecurity = cbEnableEmailSecurity.Checked;
                    taskData.EnableDailyJournalEmail = cbEnableDailyJournalEmail.Checked;
                    taskData.EmailProtectionReportFrequency = (Providers.Base.EmailSecurity.EmailSecurityRecipientProtectionReportFrequencyEnum)Convert.ToInt32(ddlEmailProtectionReportFrequency.SelectedValue);
                }

                // Create User Task
                try
                {
                    // A negative task result is shown as a result code. An exception here is
                    // caught separately, so its message names the task rather than the step trail.
                    int createTaskResult = ES.Services.Organizations.SetCreateNewUserTask(taskData);
                    if (createTaskResult < 0)
                    {
                        messageBox.ShowResultMessage(createTaskResult);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    messageBox.ShowErrorMessage("Can't create new user task.", ex);
                    return;
                }

                // On success the browser goes to the organization's users list within the same
                // space.
                Response.Redirect(this.EditUrl("ItemID", PanelRequest.ItemID.ToString(), "users",
                    new[] { "SpaceID=" + PanelSecurity.PackageId.ToString() }));
            }
            catch (Exception ex)
            {
                // Any other exception, including a failed conversion while building the task data,
                // is reported here with the step trail.
                this.messageBox.ShowErrorMessage("Can't create user. Done steps: " + step, ex);
            }
            finally
            {
                this.groups.AutoResetSelection = true;
            }
        }

        /// <summary>
        /// Copies each group picked in the picker into a task entry with its account type and name;
        /// an empty selection gives an empty list.
        /// </summary>
        private List<CreateUserTaskGroupsDataModel> PrepareGroupsForAdding()
        {
            List<CreateUserTaskGroupsDataModel> result = new List<CreateUserTaskGroupsDataModel>();

            foreach (Providers.Base.HostedSolution.ExchangeAccount item in this.groups.SelectedItems)
            {
                result.Add(new CreateUserTaskGroupsDataModel
                {
                    AccountType = item.AccountType,
                    GroupName = item.AccountName
                });
            }

            return result;
        }

        /// <summary>
        /// Builds the online group list for the task from the same picker selection, in the same
        /// form.
        /// </summary>
        private List<CreateUserTaskGroupsDataModel> PrepareOnlineGroupsForAdding()
        {
            List<CreateUserTaskGroupsDataModel> result = new List<CreateUserTaskGroupsDataModel>();
            foreach (Providers.Base.HostedSolution.ExchangeAccount item in this.groups.SelectedItems)
            {
                result.Add(new CreateUserTaskGroupsDataModel
                {
                    AccountType = item.AccountType,
                    GroupName = item.AccountName
                });
            }

            return result;
        }

        /// <summary>
        /// Shows the license row together with the checkbox. Unchecking turns off online
        /// distribution lists and rebinds the picker; checking hands off to the license handler, so
        /// the picker follows the offer selected at that moment.
        /// </summary>
        protected void chkO365User_CheckedChanged(object sender, EventArgs e)
        {
            this.o365LicenseRow.Visible = this.chkO365User.Checked;

            if (!chkO365User.Checked)
            {
                this.groups.OnlineDistributionListsEnabled = false;
                this.groups.BindAccounts();
                return;
            }

            ddlLicenses_OnSelectedIndexChanged(sender, e);
        }

        /// <summary>
        /// Every mailbox-only row follows the checkbox, archiving is recomputed and cleared, and
        /// the picker offers distribution lists only to mailbox users. The setup instructions
        /// address becomes the new mailbox address once an account name is typed, or empty
        /// otherwise, replacing any owner address set on first load.
        /// </summary>
        protected void chkMailboxUser_CheckedChanged(object sender, EventArgs e)
        {
            this.MailboxPlanRow.Visible = chkMailboxUser.Checked;
            this.EmailSignatureRow.Visible = this.RetentionPolicyMailboxRow.Visible = chkMailboxUser.Checked;
            SetMailboxArchivingVisibility();

            this.JournalingMailboxRow.Visible = chkMailboxUser.Checked;

            this.sendEmailSetupInstructionsPanel.Visible = chkMailboxUser.Checked;
            this.emailSecurityRow.Visible = chkMailboxUser.Checked;

            this.groups.DistributionListsEnabled = this.chkMailboxUser.Checked;
            this.groups.BindAccounts();

            this.sendEmailSetupInstructions.Text = string.IsNullOrEmpty(this.email.AccountName) ? string.Empty : this.email.Email;
        }

        /// <summary>
        /// A different plan may or may not allow archiving, so visibility is recomputed and any
        /// earlier archiving choice is cleared.
        /// </summary>
        protected void mailboxPlanSelector_Change(object sender, EventArgs e)
        {
            SetMailboxArchivingVisibility();
        }

        protected void chkSkypeFBUser_CheckedChanged(object sender, EventArgs e)
        {
            this.LyncPlanRow.Visible = this.chkSkypeFBUser.Checked;
        }

        /// <summary>
        /// Online distribution lists are offered only when the selected offer includes the Exchange
        /// Online resource group; rebinding makes the picker reflect that.
        /// </summary>
        protected void ddlLicenses_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            var offerId = this.ddlLicenses.SelectedValue;

            var groups = this.GetO365ResourceGroups(offerId);

            this.groups.OnlineDistributionListsEnabled = groups.Any(r => r.Id == (int)EnterpriseServer.Base.o365.O365ResourceGroups.ExchangeOnline);
            this.groups.BindAccounts();
        }

        /// <summary>
        /// The frequency row shows only while the daily journal checkbox is checked.
        /// </summary>
        protected void cbEnableDailyJournalEmail_CheckedChanged(object sender, EventArgs e)
        {
            rowEmailProtectionReportFrequency.Visible = cbEnableDailyJournalEmail.Checked;
        }

        private Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup[] GetO365ResourceGroups(string offerId)
        {
            return ES.Services.MicrosoftOnline.GetO365OfferResourceGroups(offerId);
        }

        /// <summary>
        /// Lists the organization's signatures after a "(None)" item with value 0, then preselects
        /// the signature id stored for PanelRequest.AccountID; a stored id of 0 selects (None).
        /// </summary>
        private void BindEmailSignatureDropDown()
        {
            var orgSignatures = ES.Services.Organizations.GetOrganizationEmailSignatures(PanelRequest.ItemID);

            this.ddlEmailSignature.Items.Clear();

            this.ddlEmailSignature.Items.Add(new ListItem("(None)", "0"));

            foreach (var signature in orgSignatures)
            {
                this.ddlEmailSignature.Items.Add(new ListItem(signature.Name, signature.ID.ToString()));
            }

            var accountSignature = ES.Services.ExchangeServer.GetExchangeAccountEmailSignatureSettings(PanelRequest.AccountID, PanelRequest.ItemID);

            this.ddlEmailSignature.SelectedValue = accountSignature.SignatureId.ToString();
        }

        /// <summary>
        /// Runs only when the package has the EmailSecurity group. Each feature is locked off once
        /// its quota is used up, and an allocation of -1 skips that check; for example 10 allocated
        /// and 10 used unchecks and disables it. Otherwise a forcing quota checks and locks it, and
        /// without that quota it starts unchecked and editable.
        /// </summary>
        private void BindEmailSecurityData()
        {
            var context = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);

            if (context.Groups.ContainsKey("EmailSecurity"))
            {
                //email filtering
                int allocatedEmailSecurityQuota = context.Quotas["EmailSecurity.Emails"].QuotaAllocatedValue;
                int currentEmailSecurityUsage = ES.Services.EmailSecurity.GetEmailSecurityQuotaUsedValue(PanelSecurity.PackageId);
                if (allocatedEmailSecurityQuota >= 0 && currentEmailSecurityUsage >= allocatedEmailSecurityQuota)
                {
                    this.cbEnableEmailSecurity.Checked = false;
                    this.cbEnableEmailSecurity.Enabled = false;
                }
                else
                {
                    if (Utils.CheckQouta("EmailSecurity.ForceEnableEmailSecurityOnCreation", context))
                    {
                        this.cbEnableEmailSecurity.Checked = true;
                        this.cbEnableEmailSecurity.Enabled = false;
                    }
                    else
                    {
                        this.cbEnableEmailSecurity.Checked = false;
                        this.cbEnableEmailSecurity.Enabled = true;
                    }
                }

                // daily journal email
                if (ES.Services.Servers.IsDailyJournalEmailsSettingsEnabled(PanelSecurity.PackageId))
                {
                    int allocatedDailyJournalEmailQuota = context.Quotas["EmailSecurity.DailyJournalEmails"].QuotaAllocatedValue;
                    int currentDailyJournalEmailUsage = ES.Services.EmailSecurity.GetDailyJournalEmailQuotaUsedValue(PanelSecurity.PackageId);
                    // Daily journal e-mail
                    ExchangeHelper helper = new ExchangeHelper();
                    var recipientProtectionReportFrequency = helper.GetDefaultEmailSecurityRecipientProtectionReportFrequency(PanelRequest.ItemID, PanelSecurity.PackageId);
                    // The default frequency is selected before the quota decision, so it is
                    // already set whether the dropdown ends up locked or editable.
                    ddlEmailProtectionReportFrequency.SelectedValue = ((int)recipientProtectionReportFrequency).ToString();
                    if (allocatedDailyJournalEmailQuota >= 0 && currentDailyJournalEmailUsage >= allocatedDailyJournalEmailQuota)
                    {
                        this.cbEnableDailyJournalEmail.Checked = false;
                        this.cbEnableDailyJournalEmail.Enabled = false;
                        this.ddlEmailProtectionReportFrequency.Enabled = false;
                        this.rowEmailProtectionReportFrequency.Visible = false;
                    }
                    else
                    {
                        // Forced daily journal shows the frequency row but locks its dropdown, so
                        // the default frequency chosen above is the one sent.
                        if (Utils.CheckQouta("EmailSecurity.ForceEnableDailyEmailJournalOnCreation", context))
                        {
                            this.cbEnableDailyJournalEmail.Checked = true;
                            this.cbEnableDailyJournalEmail.Enabled = false;
                            this.ddlEmailProtectionReportFrequency.Enabled = false;
                            this.rowEmailProtectionReportFrequency.Visible = true;
                        }
                        else
                        {
                            this.cbEnableDailyJournalEmail.Checked = false;
                            this.cbEnableDailyJournalEmail.Enabled = true;
                            this.ddlEmailProtectionReportFrequency.Enabled = true;
                            this.rowEmailProtectionReportFrequency.Visible = false;
                        }
                    }
                }
                else
                {
                    // When daily journal settings are off for the package, the checkbox and
                    // frequency row are hidden; CreateMailbox still reads their values for mailbox
                    // users.
                    this.cbEnableDailyJournalEmail.Visible = false;
                    this.rowEmailProtectionReportFrequency.Visible = false;
                }
            }
        }
    }
}

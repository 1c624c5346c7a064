/*
 * Builds and handles the form that creates an Exchange Online mailbox user. On first load,
 * Page_Load applies the password policy and shows or hides the subscriber, personal folder, RDS
 * and email security sections from cached package quotas and organization statistics. On submit,
 * CreateMailbox runs a fixed sequence: quota check, organization user, mailbox, user attributes,
 * mailbox type, groups, password notice, personal folder, RDS collections and email security, then
 * redirects to the mailbox's features page. A step that reports failure shows a message and stops
 * the rest. Only a mailbox failure deletes the user created just before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Portal.ExchangeServer.UserControls;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;
using TalleRex.Portal.Modules.ExchangeOnline;
using TalleRex.Portal.RDS.UserControls;
using TalleRex.Providers.Common;
using TalleRex.Providers.EmailSecurity;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.OS;
using TalleRex.Providers.RemoteDesktopServices;
using TalleRex.Providers.ResultObjects;
using TalleRex.Core;
// The form's mailbox types are the selector's ExchangeAccountType values (plain mailbox = Mailbox, shared = SharedMailbox).
using ExchangeOnlineAccountTypes = TalleRex.Providers.Base.HostedSolution.ExchangeAccountType;
using QuotaType = TalleRex.Providers.Base.OS.QuotaType;

namespace TalleRex.Portal.ExchangeOnline
{
	public partial class ExchangeOnlineCreateMailbox : ExchangeOnlineModuleBase
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			// Setup runs only on the first request; postbacks keep the control state set here.
			if (IsPostBack) return;

			BindPasswordSettings();
			userDetail.BindUser(new TalleRex.Providers.Base.HostedSolution.OrganizationUser(), false);

			var packageContext = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);

			// The subscriber number is hidden and no longer required when the IsConsumer quota
			// exists with any value other than 1. If that quota is absent, the field stays shown
			// and required.
			if (packageContext.Quotas.ContainsKey("Exchange2007.IsConsumer") && packageContext.Quotas["Exchange2007.IsConsumer"].QuotaAllocatedValue != 1)
			{
				locSubscriberNumber.Visible = txtSubscriberNumber.Visible = valRequireSubscriberNumber.Enabled = false;
			}

			var orgStatistics = PackagesHelper.GetCachedOrgStatistics(PanelRequest.ItemID);

			if (packageContext.Groups.ContainsKey("EnterpriseStorage"))
			{
				// A value of -1 leaves the range validator's maximum untouched. Otherwise the cap
				// is the remaining space divided by 1024, e.g. 10240 allocated and 2048 used give
				// 8.
				if (orgStatistics.AllocatedEnterpriseStorageSpace != -1)
				{
					var availableStorageSpace = Convert.ToDecimal(orgStatistics.AllocatedEnterpriseStorageSpace - orgStatistics.UsedEnterpriseStorageSpace) / 1024;
					// Math.Round on a decimal rounds halves to even, so 2.5 becomes 2 and 3.5
					// becomes 4.
					valRangeCreateFolderSize.MaximumValue = Math.Round(availableStorageSpace).ToString();
					valRangeCreateFolderSize.ErrorMessage = "The quota you've entered exceeds the available quota for organization (" + valRangeCreateFolderSize.MaximumValue + "Gb)";
				}
				PopulateExistingPersonalFolders();
			}
			else
			{
				// Without the EnterpriseStorage group the folder list is never loaded and both
				// folder sections are hidden.
				secPersonalFolders.Visible = false;
				PersonalFoldersPanel.Visible = false;
			}

			// RDS is offered only when the RDS.Users quota exists and either the allocation is -1
			// or seats remain. For example, 5 allocated with 5 created hides it.
			var isRdsEnabled = packageContext.Quotas.ContainsKey("RDS.Users") &&
							   (orgStatistics.AllocatedRdsUsers == -1 ||
								orgStatistics.CreatedRdsUsers < orgStatistics.AllocatedRdsUsers);
			secRdsCollections.Visible = isRdsEnabled;
			RdsCollectionsPanel.Visible = isRdsEnabled;

			var isEmailSecurityEnabled = packageContext.Groups.ContainsKey("EmailSecurity");
			secEmailSecurity.Visible = isEmailSecurityEnabled;
			EmailSecurityPanel.Visible = isEmailSecurityEnabled;

			if (isEmailSecurityEnabled)
			{
				var emailSecurityQuota = packageContext.Quotas["EmailSecurity.Emails"].QuotaAllocatedValue;
				var usedEmailsQuota = ES.Services.EmailSecurity.GetEmailSecurityQuotaUsedValue(PanelSecurity.PackageId);

				// Exhaustion is checked before the forced setting, so a used-up quota wins: a
				// quota of 10 with 10 used leaves the box unchecked and locked even when enabling
				// is forced. A negative quota skips the limit.
				if (emailSecurityQuota >= 0 && usedEmailsQuota >= emailSecurityQuota)
				{
					cbEnableEmailSecurity.Checked = false;
					cbEnableEmailSecurity.Enabled = false;
				}
				else if (Utils.CheckQouta("EmailSecurity.ForceEnableEmailSecurityOnCreation", packageContext))
				{
					cbEnableEmailSecurity.Checked = true;
					cbEnableEmailSecurity.Enabled = false;
				}
				else
				{
					cbEnableEmailSecurity.Checked = false;
					cbEnableEmailSecurity.Enabled = true;
				}

				// Journal email controls apply only when the server setting is on. The frequency
				// list is preselected with the organization's default before the quota rules
				// decide whether it can change.
				if (ES.Services.Servers.IsDailyJournalEmailsSettingsEnabled(PanelSecurity.PackageId))
				{
					var dailyEmailQuota = packageContext.Quotas["EmailSecurity.DailyJournalEmails"].QuotaAllocatedValue;
					var usedDailyEmailQuota = ES.Services.EmailSecurity.GetDailyJournalEmailQuotaUsedValue(PanelSecurity.PackageId);

					var exchangeHelper = new ExchangeHelper();
					var defaultEmailSecurityRecipientProtectionReportFrequency =
						exchangeHelper.GetDefaultEmailSecurityRecipientProtectionReportFrequency(PanelRequest.ItemID, PanelSecurity.PackageId);
					ddlEmailProtectionReportFrequency.SelectedValue = ((int)defaultEmailSecurityRecipientProtectionReportFrequency).ToString();

					// The precedence is the same as above. The frequency row is shown up front
					// only in the forced case; otherwise it follows the checkbox through
					// cbEnableDailyJournalEmail_CheckedChanged.
					if (dailyEmailQuota >= 0 && usedDailyEmailQuota >= dailyEmailQuota)
					{
						cbEnableDailyJournalEmail.Checked = false;
						cbEnableDailyJournalEmail.Enabled = false;
						ddlEmailProtectionReportFrequency.Enabled = false;
						rowEmailProtectionReportFrequency.Visible = false;
					}
					else if (
						Utils.CheckQouta("EmailSecurity.ForceEnableDailyEmailJournalOnCreation", packageContext))
					{
						cbEnableDailyJournalEmail.Checked = true;
						cbEnableDailyJournalEmail.Enabled = false;
						ddlEmailProtectionReportFrequency.Enabled = false;
						rowEmailProtectionReportFrequency.Visible = true;
					}
					else
					{
						cbEnableDailyJournalEmail.Checked = false;
						cbEnableDailyJournalEmail.Enabled = true;
						ddlEmailProtectionReportFrequency.Enabled = true;
						rowEmailProtectionReportFrequency.Visible = false;
					}
				}
				else
				{
					cbEnableDailyJournalEmail.Visible = false;
					rowEmailProtectionReportFrequency.Visible = false;
				}
			}
		}

		protected void btnCreate_Click(object sender, EventArgs e)
		{
			CreateMailbox();
		}

		private void CreateMailbox()
		{
			if (!Page.IsValid)
				return;

			try
			{
				// The quota refusal is reported through a fixed result code before anything is
				// created.
				if (!CheckMailboxTypesQuota(rbMailboxType.SelectedType))
				{
					messageBox.ShowResultMessage(-2607);
					return;
				}

				var pass = password.Password;
				// When a password request is to be sent, the typed password is replaced by a
				// random 16-character one with at least 3 non-alphanumeric characters.
				if (sendToControl.IsRequestSend)
				{
					pass = System.Web.Security.Membership.GeneratePassword(16, 3);
				}

				var accountId = 0;

				// The organization user is created first, with its alias and domain in lower case.
				// A negative return is an error code, not an id.
				accountId = ES.Services.Organizations.CreateUser(
					PanelRequest.ItemID, txtDisplayName.Text.Trim(), email.AccountName.ToLower(), email.DomainName.ToLower(),
					pass, txtAlternateEmail.Text.Trim(), txtSubscriberNumber.Text.Trim(), false, string.Empty, true, null, false, userDetail.DefaultDeviceProfileId);

				if (accountId < 0)
				{
					messageBox.ShowResultMessage(accountId);
					return;
				}

				var exchangeOnlineMailboxGeneral = new TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxGeneral()
				{
					FirstName = txtFirstName.Text.Trim(),
					Alias = email.AccountName.ToLower(),
					DisplayName = txtDisplayName.Text.Trim(),
					Initials = txtInitials.Text.Trim(),
					LastName = txtLastName.Text.Trim(),
				};

				var exchangeHelper = new ExchangeOnlineHelper(this);
				var primaryEmailAddress = string.Format("{0}@{1}", email.AccountName.ToLower(), email.DomainName.ToLower());
				var result = exchangeHelper.CreateExchangeOnlineMailbox(PanelRequest.ItemID, primaryEmailAddress, pass,
					exchangeOnlineMailboxGeneral);

				// A failed mailbox removes the user created above, so that user does not remain on
				// its own.
				if (!result.IsSuccess)
				{
					ES.Services.Organizations.DeleteUser(PanelRequest.ItemID, accountId, false, true);
					messageBox.ShowMessage(result, "EO_CREATE_MAILBOX", null);
					return;
				}

				// From here on, a failing step shows its message and returns, leaving the user and
				// mailbox already created in place and skipping later steps.
				if (!SetUserAttributes(accountId))
					return;

				// The mailbox is created as a plain Mailbox and converted afterwards only when
				// another type was picked.
				if (rbMailboxType.SelectedType != (int)ExchangeOnlineAccountTypes.Mailbox)
				{
					var mailboxTypeResult = ES.Services.ExchangeOnline.SetMailboxType(PanelRequest.ItemID, primaryEmailAddress, rbMailboxType.SelectedType);
					if (mailboxTypeResult < 0)
					{
						messageBox.ShowResultMessage(mailboxTypeResult);
						return;
					}
				}

				if (accountId >= 0)
				{
					// Group errors are logged inside AddToGroups and never stop creation.
					AddToGroups(accountId, primaryEmailAddress);
				}

				// Email takes precedence, so a mobile request is sent only when no email is. The
				// new-user notice below goes out in every case.
				if (sendToControl.SendEmail)
				{
					ES.Services.Organizations.SendUserPasswordRequestEmail(PanelRequest.ItemID, accountId,
						"User creation",
						sendToControl.Email);
				}
				else if (sendToControl.SendMobile)
				{
					ES.Services.Organizations.SendUserPasswordRequestSms(PanelRequest.ItemID, accountId,
						"User creation",
						sendToControl.Mobile);
				}

				ES.Services.Organizations.SendNewO365UserEmail(PanelRequest.ItemID, accountId, false);

				// AddPersonalFolder rethrows its exceptions into the catch below.
				if (!rbtnNoFolder.Checked)
				{
					var addPersonalFolderResult = AddPersonalFolder(txtDisplayName.Text.Trim(), accountId);
					if (!addPersonalFolderResult.IsSuccess)
					{
						messageBox.ShowMessage(addPersonalFolderResult, "ENTERPRISE_STORAGE_CREATE_PERSONAL_FOLDER", "Personal Folder");
						return;
					}
				}

				var addToRdsCollectionsResult = AddToRdsCollections(accountId);
				// The step counts as failed if IsSuccess is false or any error code was collected.
				if (!addToRdsCollectionsResult.IsSuccess || addToRdsCollectionsResult.ErrorCodes.Count != 0)
				{
					messageBox.ShowMessage(addToRdsCollectionsResult, "RDS_USERS_NOT_UPDATED", "RDS");
					return;
				}

				var packageContext = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);

				// Email security options are applied only when the package has the EmailSecurity
				// group; unticked boxes make no call.
				if (packageContext.Groups.ContainsKey("EmailSecurity"))
				{
					if (cbEnableEmailSecurity.Checked)
					{
						var emailSecurityResult = ES.Services.ExchangeOnline.SetEmailSecurity(PanelRequest.ItemID, primaryEmailAddress, cbEnableEmailSecurity.Checked, false);
						if (emailSecurityResult < 0)
						{
							messageBox.ShowResultMessage(emailSecurityResult);
							return;
						}
					}

					if (cbEnableDailyJournalEmail.Checked)
					{
						// The dropdown value is the frequency enum's integer, either the default
						// set in Page_Load or the user's choice.
						var emailSecurityRecipientProtectionReportFrequency =
							(EmailSecurityRecipientProtectionReportFrequencyEnum)Convert.ToInt32(ddlEmailProtectionReportFrequency.SelectedValue);
						var dailyJournalEmailResult = ES.Services.ExchangeOnline.EnableDailyJournalEmail(PanelRequest.ItemID, primaryEmailAddress, emailSecurityRecipientProtectionReportFrequency);
						if (dailyJournalEmailResult < 0)
						{
							messageBox.ShowResultMessage(dailyJournalEmailResult);
							return;
						}
					}
				}
				
				Response.Redirect(EditUrl("SpaceID", PanelSecurity.PackageId.ToString(), "eo_mailbox_edit_features", "Name=" + email.AccountName, "ItemID=" + PanelRequest.ItemID.ToString(), "AccountId=" + accountId.ToString(), "Context=EO"));
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("EO_CREATE_MAILBOX", ex);
			}
		}

		/// <summary>
		/// Without organization password settings an error is shown, and no policy is applied to
		/// the password control.
		/// </summary>
		private void BindPasswordSettings()
		{
			var passwordSettings = ES.Services.Organizations.GetOrganizationPasswordSettings(PanelRequest.ItemID);
			if (passwordSettings != null)
			{
				password.SetUserPolicy(passwordSettings);
			}
			else
			{
				messageBox.ShowErrorMessage("UNABLETOLOADPASSWORDSETTINGS");
			}
		}

		private bool SetUserAttributes(int accountId)
		{
			// The current settings are read first, so fields not on this form (disabled, locked,
			// report exclusions, two-factor and the like) are written back unchanged alongside the
			// form values.
			var originalUser = ES.Services.Organizations.GetUserGeneralSettings(PanelRequest.ItemID, accountId);

			var result = ES.Services.Organizations.SetUserGeneralSettings(PanelRequest.ItemID, accountId,
				txtDisplayName.Text, null, txtAlternateEmail.Text.Trim(), false, originalUser.Disabled, originalUser.Locked, originalUser.ExcludedFromIUReport,
				txtFirstName.Text, txtInitials.Text, txtLastName.Text,
				userDetail.Address, userDetail.City, userDetail.State, userDetail.Zip, userDetail.Country, userDetail.JobTitle, userDetail.Company,
				userDetail.Department, userDetail.Office, userDetail.Manager, userDetail.BusinessPhone, userDetail.Fax, userDetail.HomePhone, userDetail.MobilePhone,
				userDetail.Pager, userDetail.WebPage, null, originalUser.ExternalEmail, txtSubscriberNumber.Text, userDetail.ServiceLevel, userDetail.Vip, chkUserMustChangePassword.Checked,
				chkPasswordNeverExpires.Checked, userDetail.Location, originalUser.TwoFactorProvider, originalUser.ExcludeFromMailchimpSync, originalUser.ScreenConnectAllowed, originalUser.DeviceProfileOverride, originalUser.AutoRenewPassword, originalUser.SavePasswordToVault, originalUser.ExcludeFromUsersWithoutManagerReport);

			// A negative result is an error code; returning false makes CreateMailbox stop.
			if (result < 0)
			{
				messageBox.ShowResultMessage(result);
				return false;
			}

			// The remote AD mapping is saved only after the general settings succeed.
			userDetail.SaveRemoteAdMapping(accountId);

			// The same values are then sent to Microsoft Online, with City, State, Country and Fax
			// turned into empty strings when null.
			var user = new TalleRex.Providers.Base.HostedSolution.OrganizationUser
			{
				ItemId = PanelRequest.ItemID,
				AccountId = accountId,
				DisplayName = txtDisplayName.Text,
				AlternateEmailAddress = txtAlternateEmail.Text.Trim(),
				FirstName = txtFirstName.Text.Trim(),
				Initials = txtInitials.Text.Trim(),
				LastName = txtLastName.Text.Trim(),
				Address = userDetail.Address,
				City = userDetail.City ?? "",
				State = userDetail.State ?? "",
				Zip = userDetail.Zip,
				Country = userDetail.Country ?? string.Empty,
				JobTitle = userDetail.JobTitle,
				Company = userDetail.Company,
				Department = userDetail.Department,
				Office = userDetail.Office,
				BusinessPhone = userDetail.BusinessPhone,
				Fax = userDetail.Fax ?? string.Empty,
				HomePhone = userDetail.HomePhone,
				MobilePhone = userDetail.MobilePhone,
				Pager = userDetail.Pager,
				WebPage = userDetail.WebPage,
				Notes = null,
				ExternalEmail = originalUser.ExternalEmail,
				SubscriberNumber = txtSubscriberNumber.Text,
				IsVIP = userDetail.Vip,
				UserMustChangePassword = chkUserMustChangePassword.Checked,
				PasswordNeverExpires = chkPasswordNeverExpires.Checked,
				OrganizationLocationId = userDetail.Location
			};

			// A failure here also returns false, after the local settings have already been saved.
			var setUserPrincipalNameResult = ES.Services.MicrosoftOnline.UpdateO365UserAttributes(user, PanelRequest.ItemID, accountId, userDetail.Manager);
			if (!setUserPrincipalNameResult.IsSuccess)
			{
				messageBox.ShowMessage(setUserPrincipalNameResult, "MOS_O365_UpdateUserAttributes", null);
				return false;
			}

			return true;
		}

		private bool CheckMailboxTypesQuota(int accountTypeId)
		{
			// The overall O365 user seat is checked first. An allocation of -1 skips it; otherwise
			// one more user must fit, e.g. 20 allocated with 20 used fails.
			var orgStats = PackagesHelper.GetCachedOrgStatistics(PanelRequest.ItemID);

			if (orgStats.AllocatedO365Users != -1 && orgStats.AllocatedO365Users < orgStats.O365Users + 1)
			{
				return false;
			}

			// Plain mailboxes need only the user seat. Rooms and equipment share the resource
			// mailbox quota and shared mailboxes use their own, each skipped at -1; e.g. 3 shared
			// allocated with 2 used passes. Any other type is refused.
			switch ((ExchangeOnlineAccountTypes)accountTypeId)
			{
				case ExchangeOnlineAccountTypes.Mailbox:
					return true;
				case ExchangeOnlineAccountTypes.Room:
				case ExchangeOnlineAccountTypes.Equipment:
					if (orgStats.AllocatedO365ResourceMailboxes == -1)
						return true;

					return orgStats.AllocatedO365ResourceMailboxes >= orgStats.O365ResourceMailboxes + 1;
				case ExchangeOnlineAccountTypes.SharedMailbox:
					if (orgStats.AllocatedO365SharedMailboxes == -1)
						return true;

					return orgStats.AllocatedO365SharedMailboxes >= orgStats.O365SharedMailboxes + 1;
			}

			return false;
		}

		private void AddToGroups(int accountId, string primaryEmailAddress)
		{
			// Entries without a group type are skipped. Distribution lists take the email address
			// and security groups take the account id; other types are ignored. An exception is
			// logged and the loop moves on to the next group.
			foreach (var account in groups.SelectedItems)
			{
				try
				{
					if (account.SelectorGroupType == null)
						continue;

					switch (account.SelectorGroupType)
					{
						case ExchangeOnlineAccountSelectorGroupType.DistributionList:
							ES.Services.ExchangeOnline.AddDistributionGroupMember(PanelRequest.ItemID, account.Id, primaryEmailAddress);
							break;
						case ExchangeOnlineAccountSelectorGroupType.SecurityGroup:
							ES.Services.Organizations.AddObjectToSecurityGroup(PanelRequest.ItemID, accountId, account.Id);
							break;
					}
				}
				catch (Exception ex)
				{
					Log.WriteError("Error on adding groups for exchange online mailbox at creation page.", ex);
				}
			}
		}

		private void PopulateExistingPersonalFolders()
		{
			// Both lists are requested from 0 to int.MaxValue in one page. Enterprise folders
			// already used as personal folders, matched by FullName, are left out; with no
			// personal folders, every enterprise folder is listed.
			var sharedFolders = ES.Services.CloudFolders.GetEnterpriseFoldersPaged(PanelRequest.ItemID, false, false, 0, "", "", 0, int.MaxValue).PageItems.ToList();
			var personalFolders =
				ES.Services.CloudFolders.GetPersonalFoldersPaged(PanelRequest.ItemID, "", "", 0, int.MaxValue, false)
					.PageItems;

			var availableFolders = from folder in sharedFolders
								   where personalFolders.All(personalFolder => personalFolder.FullName != folder.FullName)
								   select folder;

			var availableFoldersList = availableFolders as IList<SystemFile> ?? availableFolders.ToList();
			ddlSharedFolders.DataSource = availableFoldersList;
			ddlSharedFolders.DataTextField = "Name";
			// Name is both text and value, so AddPersonalFolder looks the folder up by its name.
			ddlSharedFolders.DataValueField = "Name";
			ddlSharedFolders.DataBind();
		}

		private ResultObject AddPersonalFolder(string folderName, int accountId)
		{
			try
			{
				var result = new ResultObject();
				if (rbtnCreateNewFolder.Checked)
				{
					// The size box is multiplied by 1024 and truncated to int, e.g. 2.5 gives
					// 2560. decimal.Parse follows the current culture and throws on text it cannot
					// read.
					var createFolderSize = (int)(decimal.Parse(txtCreateFolderSize.Text) * 1024);

					var quotaType = rbtnCreateQuotaSoft.Checked ? QuotaType.Soft : QuotaType.Hard;
					result = ES.Services.CloudFolders.CreatePersonalFolder(PanelRequest.ItemID, accountId, folderName, createFolderSize, quotaType);

					// A drive is mapped only after a successful create and when a letter is
					// chosen; its result then replaces the create result.
					if (result.IsSuccess && !string.IsNullOrEmpty(createDriveLetter.DriveLetter))
					{
						result = ES.Services.CloudFolders.CreateMappedDrive(PanelRequest.ItemID, createDriveLetter.DriveLetter, folderName, folderName);
					}
				}

				// The chosen enterprise folder becomes the user's personal folder under the
				// display name. With an empty selection, the result stays the fresh ResultObject.
				if (rbtnUseExistingFolder.Checked && !string.IsNullOrWhiteSpace(ddlSharedFolders.SelectedValue))
				{
					var sharedFolder = ES.Services.CloudFolders.GetEnterpriseFolderWithExtraData(PanelRequest.ItemID, ddlSharedFolders.SelectedValue, true);
					result = ES.Services.CloudFolders.SetFolderAsPersonal(PanelRequest.ItemID, accountId, sharedFolder.Name, folderName);
				}

				return result;
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("ENTERPRISE_STORAGE_CREATE_FOLDER", ex);
				// The message is shown here and the exception is rethrown, so CreateMailbox's
				// catch still ends the flow.
				throw;
			}
		}

		private ResultObject AddToRdsCollections(int accountId)
		{
			try
			{
				var result = new ResultObject { IsSuccess = true };
				// With no collections selected the result is a success and no service call is
				// made.
				if ((rdsCollections.GetSelectedCollections()).Count == 0)
				{
					return result;
				}
				// The user's settings are fetched once and sent as a one-element array to every
				// collection.
				var user = ES.Services.Organizations.GetUserGeneralSettings(PanelRequest.ItemID, accountId);
				var users = new[] { user };
				foreach (var rdsCollection in rdsCollections.GetSelectedCollections())
				{
					ES.Services.RDS.AddNewRdsCollectionUsers(PanelSecurity.PackageId, rdsCollection.Id, users);
					var applyUsersResult = ES.Services.RDS.SetUsersToRdsCollection(PanelRequest.ItemID, rdsCollection.Id);
					// A failed apply marks the whole result failed and copies its error codes, but
					// the remaining collections are still processed.
					if (!applyUsersResult.IsSuccess)
					{
						result.IsSuccess = false;
						foreach (var error in applyUsersResult.ErrorCodes)
						{
							result.ErrorCodes.Add(error);
						}
					}
				}
				return result;
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("RDS_USERS_NOT_UPDATED", ex);
				throw;
			}
		}

		protected void cbEnableDailyJournalEmail_CheckedChanged(object sender, EventArgs e)
		{
			// The frequency row is shown only while journal email is ticked.
			rowEmailProtectionReportFrequency.Visible = cbEnableDailyJournalEmail.Checked;
		}
	}
}

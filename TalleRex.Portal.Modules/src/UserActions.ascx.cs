/*
 * Provides a drop-down of bulk actions that run against the organization users ticked in a grid or
 * checkbox list. On the first request, Page_Load strips out actions the package does not support
 * (missing groups or quotas, the ShowMailboxActions and ShowActiveUsersActions flags, a disallowed
 * location). On an async postback, it copies the posted selection back into the list and calls
 * ApplyAction. ApplyAction either calls FireExecuteAction directly, runs a pre-check first, or
 * redirects to another page. DoAction then reads the selected IDs, routes the chosen action
 * through a switch to one helper per action, and turns the resulting 0 or negative code into a
 * message and a redirect. Most helpers call enterprise-server services once per user and stop at
 * the first negative result, so users handled before a failure stay changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.ExchangeServer.UserControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.EmailSecurity;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.WebPortal;

namespace TalleRex.Portal
{
	public partial class UserActions : ActionListControlBase<UserActionTypes, int>
	{
	    /// <summary>
	    /// The personal-folder size typed by the user is multiplied by this, so an entry of 2.5
	    /// becomes 2560 before it is passed to the scheduler task.
	    /// </summary>
	    private const int OneGb = 1024;

		/// <summary>
		/// Resource keys stored in BulkResult.StatusCode by RemovePersonalFolder; PrepareBulkResult
		/// later swaps each key for its localized text.
		/// </summary>
		public const string ERROR_GROUP_ACTION_PERSONAL_FOLDER = "Error.ERROR_GROUP_ACTION_PERSONAL_FOLDER";
		public const string SUCCESS_GROUP_ACTION_PERSONAL_FOLDER = "Success.SUCCESS_GROUP_ACTION_PERSONAL_FOLDER";
		public const string ERROR_ENABLE_PERSONAL_FOLDER_SPACE_LIMIT = "Error.ERROR_ENABLE_PERSONAL_FOLDER_SPACE_LIMIT";
		public const string ERROR_ENABLE_PERSONAL_FOLDER_NUMBER_LIMIT = "Error.ERROR_ENABLE_PERSONAL_FOLDER_NUMBER_LIMIT";
		public const string WARNING_DISABLE_PERSONAL_FOLDER_NOT_EXIST = "Warning.ERROR_DISABLE_PERSONAL_FOLDER_NOT_EXIST";
		/// <summary>
		/// When true, DoAction shows no result message and skips the redirect after an action; it
		/// is only read here.
		/// </summary>
		private bool _informedOnTopLevel;

		public event MessageEventHandler ActionFinished;
		/// <summary>
		/// When false, the mailbox actions are removed from the list, and InitControls does not
		/// load mailbox rules or disclaimers.
		/// </summary>
		public bool ShowMailboxActions { get; set; }

		/// <summary>
		/// Also decides whether InitControls fills the O365 license list on each request.
		/// </summary>
		public bool ShowActiveUsersActions { get; set; } // Actions for hide user actions on active users page

		/// <summary>
		/// Chooses which letter SendInstructions sends and which error key it reports.
		/// </summary>
		public bool UseExchangeSetupInstruction { get; set; }

		public string PostActionInfoForm { get; set; }

		/// <summary>
		/// Runs on every request: it hides the result panel, then either prunes the action list or
		/// applies a posted action, and always finishes with InitControls.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			// Hidden at the start of every request; only CreatePersonalFolder and
			// RemovePersonalFolder make it visible again, so results appear only on the request
			// that ran the action.
			HideModalPopupAllPanels();

			// The action list is pruned only outside async postbacks; an async postback instead
			// carries the user's selection.
			if (!PageScripManager.IsInAsyncPostBack)
			{
				var packageContext = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
				if (!packageContext.Groups.ContainsKey("Service Levels"))
				{
					RemoveActionItem(UserActionTypes.SetServiceLevel);
					RemoveActionItem(UserActionTypes.SetVIP);
					RemoveActionItem(UserActionTypes.UnsetVIP);
				}
				if (!ShowMailboxActions)
				{
					mailboxPlanSelector.Disabled = true;
					RemoveActionItem(UserActionTypes.SetMailboxPlan);
					RemoveActionItem(UserActionTypes.Journaling);
					RemoveActionItem(UserActionTypes.AddMailboxRule);
					RemoveActionItem(UserActionTypes.ConvertMailbox);
				}
				if (!packageContext.Groups.ContainsKey("MicrosoftOnlineServices"))
				{
					RemoveActionItem(UserActionTypes.SyncO365);
					RemoveActionItem(UserActionTypes.DeSyncO365);
				}

				if (!locationSelector.IsLocationAllowed)
					RemoveActionItem(UserActionTypes.SetLocation);

				if (!packageContext.Groups.ContainsKey("EnterpriseStorage"))
				{
					RemoveActionItem(UserActionTypes.CreatePersonalFolder);
					RemoveActionItem(UserActionTypes.RemovePersonalFolder);
				}
				// Email security actions need both the mailbox flag and the EmailSecurity group.
				if (!ShowMailboxActions || !packageContext.Groups.ContainsKey("EmailSecurity"))
				{
					RemoveActionItem(UserActionTypes.SetEmailSecurity);
					RemoveActionItem(UserActionTypes.UnsetEmailSecurity);
				}
				// Daily journal actions also need a server-side setting for the package; when they
				// are kept, the frequency list is preset to the package default.
				if (!ShowMailboxActions || !packageContext.Groups.ContainsKey("EmailSecurity") || !ES.Services.Servers.IsDailyJournalEmailsSettingsEnabled(PanelSecurity.PackageId))
				{
					RemoveActionItem(UserActionTypes.EnableDailyJournalEmail);
					RemoveActionItem(UserActionTypes.DisableDailyJournalEmail);
				}
				else
				{
					var exchangeHelper = new ExchangeHelper();
					ddlEmailProtectionReportFrequency.SelectedValue = ((int)exchangeHelper.GetDefaultEmailSecurityRecipientProtectionReportFrequency(PanelRequest.ItemID, PanelSecurity.PackageId)).ToString();
				}
				if (!ShowMailboxActions)
				{
					RemoveActionItem(UserActionTypes.SetDisclaimers);
					RemoveActionItem(UserActionTypes.UnsetDisclaimers);

				}
                // The UPN action stays only when the quota exists and its allocated value is
                // exactly 1; a missing quota or any other value removes it.
                if (!packageContext.Quotas.ContainsKey("HostedSolution.AllowChangeUPN") || packageContext.Quotas["HostedSolution.AllowChangeUPN"].QuotaAllocatedValue != 1)
				{
					RemoveActionItem(UserActionTypes.SetUpnDefaultDomain);
				}
				
				// Runs after the group checks, so on pages other than active users these actions
				// are removed even if an earlier check kept them.
				if (!ShowActiveUsersActions)                
				{
					RemoveActionItem(UserActionTypes.AssignO365License);
					RemoveActionItem(UserActionTypes.ChangeO365UsersLicenses);
					RemoveActionItem(UserActionTypes.ChangeO365UsersServicePlans);
					RemoveActionItem(UserActionTypes.SetLocation);
					RemoveActionItem(UserActionTypes.CreatePersonalFolder);
					RemoveActionItem(UserActionTypes.RemovePersonalFolder);
					RemoveActionItem(UserActionTypes.CancelPendingPasswordResetRequest);
					RemoveActionItem(UserActionTypes.SetUpnDefaultDomain);
				}

				
			}
			else
			{
				// On an async postback the selection arrives under a form key containing both
				// "ddlUserActions" and "SelectedValue"; if no such key is present, no action is
				// applied.
				var eventTargetKey = Request.Form.AllKeys.FirstOrDefault(x => x.Contains("ddlUserActions") && x.Contains("SelectedValue"));
				if (!string.IsNullOrEmpty(eventTargetKey))
				{
					ddlUserActions.SelectedValue = Request.Form[eventTargetKey];
					// ApplyAction reads SelectedAction, so the posted value must be copied into
					// the drop-down first.
					ApplyAction();
					tblActions.Update();
				}
			}

			// Runs after any applied action, so rule, license and disclaimer lists are rebound
			// with the state left by that action.
			InitControls();
		}

		public ScriptManager PageScripManager
		{
			get { return ScriptManager.GetCurrent(Page); }
		}

		private void InitControls()
		{
			if (ShowMailboxActions)
			{
				// Mailbox rules are rebound on every request; the chosen rule is kept.
				var selectedRule = ddlRules.SelectedValue;
				ddlRules.DataSource = ES.Services.ExchangeServer.GetExchangeMailboxRules(PanelRequest.ItemID);
				ddlRules.DataBind();
				Utils.SelectListItem(ddlRules, selectedRule);
			}

			// The license list is rebuilt only where license actions remain available.
			if(ShowActiveUsersActions)
			{
				SetAssignO365License();
			}
			GeneralUpdatePanel.Update();

			if (ShowMailboxActions)
			{
				FillDisclaimersList();
			}
		}

		protected override string SelectedValue
		{
			get { return ddlUserActions.SelectedValue; }
		}
		public override void ResetSelection()
		{
			ddlUserActions.ClearSelection();
		}

		protected override ListItemCollection Items
		{
			get { return ddlUserActions.Items; }
		}

		/// <summary>
		/// The base class calls this with the selected IDs; it forwards them with the currently
		/// chosen action.
		/// </summary>
		protected override int DoAction(List<int> userIds)
		{
			return DoAction(SelectedAction, userIds);
		}

		/// <summary>
		/// Each case returns 0 on success or a negative result code; actions without a case, such
		/// as Select or the O365 license-change pages, fall through to 0.
		/// </summary>
		protected int DoAction(UserActionTypes selectedAction, List<int> userIds)
		{
			switch (selectedAction)
			{
				case UserActionTypes.Disable:
					return ChangeUsersSettings(userIds, true, null, null);
				case UserActionTypes.Enable:
					return ChangeUsersSettings(userIds, false, null, null);
				case UserActionTypes.SetServiceLevel:
					return ChangeUsersServiceLevel(userIds);
				case UserActionTypes.SetVIP:
					return ChangeUsersSettings(userIds, null, null, true);
				case UserActionTypes.UnsetVIP:
					return ChangeUsersSettings(userIds, null, null, false);
				case UserActionTypes.SetMailboxPlan:
					return SetMailboxPlan(userIds);
				case UserActionTypes.SendByEmail:
					return SendPasswordResetEmails(userIds);
				case UserActionTypes.SendBySms:
					return SendPasswordResetSms(userIds);
				case UserActionTypes.Journaling:
					return SetJournaling(userIds);
				case UserActionTypes.SyncO365:
					return SetO365Sync(userIds, true);
				case UserActionTypes.DeSyncO365:
					return SetO365Sync(userIds, false);
				case UserActionTypes.AssignO365License:
					return AssignLicense(userIds);
				case UserActionTypes.SetLocation:
					return SetOrganizationLocation(userIds);
				case UserActionTypes.AddMailboxRule:
					return AddMailboxRule(userIds);
				case UserActionTypes.CreatePersonalFolder:
					//all folders should be created via shceduler task
					return CreatePersonalFolder(userIds);
				case UserActionTypes.RemovePersonalFolder:
					return RemovePersonalFolder(userIds);
				case UserActionTypes.SetEmailSecurity:
					return SetEmailSecurity(userIds, true);
				case UserActionTypes.UnsetEmailSecurity:
					return SetEmailSecurity(userIds, false);
				case UserActionTypes.CancelPendingPasswordResetRequest:
					return CancelPendingPasswordResetRequest(userIds);
				case UserActionTypes.ConvertMailbox:
					return ConvertMailbox(userIds);
				case UserActionTypes.SetDisclaimers:
					return SetDisclaimers(userIds);
				case UserActionTypes.UnsetDisclaimers:
					return UnsetDisclaimers(userIds);
				case UserActionTypes.SendInstructions:
					return SendInstructions(userIds);
				case UserActionTypes.SetUpnDefaultDomain:
					return SetUpnDefaultDomain(userIds);
				case UserActionTypes.EnableDailyJournalEmail:
					return EnableDailyJournalEmail(userIds);
				case UserActionTypes.DisableDailyJournalEmail:
					return DisableDailyJournalEmail(userIds);
			}

			return 0;
		}

		private int SetUpnDefaultDomain(List<int> userIds)
		{
			var defaultDomain = ES.Services.Organizations.GetOrganizationDomains(PanelRequest.ItemID).FirstOrDefault(d => d.IsDefault);
			// Without a default domain nothing is changed, and -1 is returned so DoAction reports
			// a failure.
			if (defaultDomain == null)
			{
				HostModule.ShowErrorMessage("DEFAULT_DOMAIN_IS_NULL");
				return -1;
			}
			foreach (int userId in userIds)
			{
				var user = ES.Services.Organizations.GetUserGeneralSettings(PanelRequest.ItemID, userId);
				var upn = user.UserPrincipalName?.Split('@').FirstOrDefault();

				// A missing UPN, or one starting with '@', gives an empty local part, and that
				// user is skipped.
				if (string.IsNullOrEmpty(upn))
				{
					continue;
				}

				var newUpn = upn + "@" + defaultDomain.DomainName;

				try
				{
					var result = ES.Services.Organizations.SetUserPrincipalName(PanelRequest.ItemID, user.AccountId,
						newUpn.ToLower(), InheritUPN.Inherit);

					// Per-user failures are shown but the loop continues, and the method still
					// returns 0.
					if (result < 0)
					{
						HostModule.ShowResultMessage(result);
					}
				}
				catch (Exception ex)
				{
					HostModule.ShowErrorMessage("ORGANIZATION_SET_USER_USERPRINCIPALNAME", ex);
				}
			}
			return 0;
		}


		/// <summary>
		/// Users without a primary email address are skipped.
		/// </summary>
		private int SendInstructions(List<int> userIds)
		{
			foreach (int userId in userIds)
			{
			    var email = ES.Services.Organizations.GetUserGeneralSettings(PanelRequest.ItemID, userId)?.PrimaryEmailAddress ?? string.Empty;

                if (string.IsNullOrEmpty(email))
				{
					continue;
				}

				try
				{
					// Exchange-mode results are checked. Non-Exchange results are not checked;
					// only an exception is reported there.
					if (UseExchangeSetupInstruction)
                    {
                        var exchangeSetupInstructionResult = ES.Services.ExchangeServer.SendMailboxSetupInstructions(PanelRequest.ItemID, userId, false, email, string.Empty);
                        if (exchangeSetupInstructionResult < 0)
                        {
                            // The negative code is turned positive for display, so -5 is shown as
                            // "5".
                            var exchangeInstructionSendReturnCode = Convert.ToString(exchangeSetupInstructionResult * -1);
                            HostModule.ShowErrorMessage("EXCHANGE_LETTER_SEND", exchangeInstructionSendReturnCode);
                            // The first Exchange send failure ends the loop, so the remaining
                            // users get no letter; 0 is returned because the error has already
                            // been shown.
                            return 0;
                        }                        
					}
					else
					{
						ES.Services.Organizations.SendOrganizationUserSummuryLetter(PanelRequest.ItemID, userId, false, email, string.Empty);
					}					
				}
				catch (Exception ex)
				{
					HostModule.ShowErrorMessage(
						UseExchangeSetupInstruction ? "EXCHANGE_LETTER_SEND" : "ORGANIZATION_LETTER_SEND", ex);
				}
			}
			return 0;
		}

		/// <summary>
		/// Clears the pending password-reset state for each user. Exceptions are swallowed, so this
		/// always returns 0.
		/// </summary>
		private int CancelPendingPasswordResetRequest(List<int> userIds)
		{
			foreach (int userId in userIds)
			{
				try
				{
					ES.Services.Organizations.RemoveAccountPasswordResetState(userId, false);
				}
				catch (Exception)
				{
				}
			}
			return 0;
		}


		/// <summary>
		/// The getter recomputes the list on each read from the posted form or the grid; it returns
		/// null when CheckboxesName is blank.
		/// </summary>
		public List<int> UserIds
		{
			get
			{
				List<int> ids = null;

				if (!string.IsNullOrWhiteSpace(CheckboxesName))
				{
					// user might not give GridView
					// but rather have a collection of checkboxes, as in mailing list's case
					if (GridView == null)
					{
						ids = Utils.GetCheckboxValuesFromRequestCollection<int>(Request.Form, CheckboxesName, StorageFieldName);
					}
					else
					{
						ids = Utils.GetCheckboxValuesFromGrid<int>(GridView, CheckboxesName);
					}
				}
				return ids;
			}
		}

		/// <summary>
		/// Runs the selected action for the ticked users and reports the outcome. Success is
		/// followed by a redirect to the same URL, while failures stay on the page and rebind the
		/// grid.
		/// </summary>
		protected override void DoAction()
		{
            // The Select entry is the placeholder and does nothing.
            if (SelectedAction == UserActionTypes.Select)
            {
                return;
            }

            if (UserIds != null && UserIds.Count > 0)
			{
				try
				{
					int result = DoAction(UserIds);

					if (!_informedOnTopLevel)
					{
                        // A negative code is shown through the host module's result message, and
                        // the method returns before the grid is rebound.
                        if (result < 0)
                        {
                            HostModule.ShowResultMessage(result);
                            return;
                        }
                        else
                        {
							// Personal folders are created by a scheduled task, so success here
							// means the task was queued and gets its own message and session flag.
							if (SelectedAction == UserActionTypes.CreatePersonalFolder)
							{
								HostModule.ShowSuccessMessage("SCHEDULER_MESSAGE");
								Session["SCHEDULER_MESSAGE"] = true;
							}
							else
							{
                            	// The session flag is keyed by the current Message, which
                            	// AssignLicense and SetO365Sync overwrite with their task keys.
                            	Session[Message] = true;
								HostModule.ShowSuccessMessage(Message);
							}

                            Response.Redirect(Request.RawUrl);
                        }
					}
				}
				catch (Exception ex)
				{
					// AddMailboxRule may throw one exception or an AggregateException.
					// ex.ToString() includes inner exceptions, so the pattern can match either.
					// Everything after the first backslash inside the quotes is taken as the
					// folder: "Can't find mailbox folder \"ann\\Inbox\\Old\". Please make sure you
					// typed the name correctly." yields "Inbox\\Old".
					if (SelectedAction == UserActionTypes.AddMailboxRule
						&&
						Regex.IsMatch(ex.ToString(),
							"Can't find mailbox folder \"[^\\\\]+\\\\(?<folder>.+)\"\\. Please make sure you typed the name correctly\\.")
						)
					{
						HostModule.ShowWarningMessage(
                                string.Format(GetSharedLocalizedString("Warning.EXCHANGE_MAILBOX_HAS_NO_FOLDER"),
                                    Regex.Match(ex.ToString(),
								"Can't find mailbox folder \"[^\\\\]+\\\\(?<folder>.+)\"\\. Please make sure you typed the name correctly\\.") .
							        Groups["folder"].Value)); 
					}
					else
					{
						HostModule.ShowErrorMessage(Message, ex);
					}						
				}
				// Reached after a caught exception, or when the top-level flag suppresses the
				// redirect.
				if (GridView != null)
					GridView.DataBind();
			}
			else
			{
				// With nothing selected, Message is shown as a warning and no action runs.
				HostModule.ShowWarningMessage(Message);
			}
		}


		protected void btnApply_Click(object sender, EventArgs e)
		{
			ApplyAction();
		}

		private void HideModalPopupAllPanels()
		{
			FolderResultsPanel.Visible = false;
		}

		/// <summary>
		/// Finds the first child whose direct base type is SimpleMessageBox, so a control that is
		/// exactly SimpleMessageBox does not match; First throws when none is found. The message is
		/// hidden when any user is selected.
		/// </summary>
		private void WarningMessage(Panel panel)
		{
			var messageBox =
				(SimpleMessageBox)
					panel.Controls.Cast<Control>()
						.ToList()
						.First(x => x.GetType().BaseType == typeof (SimpleMessageBox));

			if (UserIds.Any())
			{
				messageBox.HideMessage();
				return;
			}

			messageBox.ShowWarningMessage(Message);
		}

		/// <summary>
		/// Decides what happens when an action is chosen: listed actions call FireExecuteAction at
		/// once, SMS reset checks phone numbers first, journaling refreshes its panel, and the O365
		/// license actions redirect. Cases that only break start nothing here; the shown path that
		/// then calls FireExecuteAction is btnModalOk_Click.
		/// </summary>
		private void ApplyAction()
		{
			switch (SelectedAction)
			{
				default:
					break;
				case UserActionTypes.Disable:
				case UserActionTypes.Enable:
				case UserActionTypes.SetVIP:
				case UserActionTypes.UnsetVIP:
				case UserActionTypes.SendByEmail:
				case UserActionTypes.SyncO365:
				case UserActionTypes.DeSyncO365:
				case UserActionTypes.RemovePersonalFolder:
				case UserActionTypes.SetEmailSecurity:
				case UserActionTypes.UnsetEmailSecurity:
				case UserActionTypes.CancelPendingPasswordResetRequest:
				case UserActionTypes.UnsetDisclaimers:
				case UserActionTypes.SendInstructions:
				case UserActionTypes.SetUpnDefaultDomain:
				case UserActionTypes.EnableDailyJournalEmail:
				case UserActionTypes.DisableDailyJournalEmail:
					FireExecuteAction();
					break;
				case UserActionTypes.SendBySms:
					CheckUsersHaveMobilePhone();
					break;
				case UserActionTypes.SetServiceLevel:
					break;
				case UserActionTypes.SetMailboxPlan:
					break;
				case UserActionTypes.Journaling:
					GeneralUpdatePanel.Update();
					break;
				case UserActionTypes.ChangeO365UsersLicenses:
					// Each redirects to its own page, passing only the selected users that are
					// O365 accounts.
					SetChangeO365UsersLicenses("change_o365_users_licenses");
					break;
				case UserActionTypes.ChangeO365UsersServicePlans:
					SetChangeO365UsersLicenses("change_o365_users_service_plans");
					break;
				case UserActionTypes.AssignO365License:
					break;
				case UserActionTypes.SetLocation:
					break;
				case UserActionTypes.AddMailboxRule:
					break;
				case UserActionTypes.CreatePersonalFolder:
					break;
				case UserActionTypes.ConvertMailbox:
					break;
				case UserActionTypes.SetDisclaimers:
					break;
			}
		}

		/// <summary>
		/// Queues a license-assignment task for all selected users with the offer chosen in
		/// ddNewLicense. Any non-negative result is reduced to 0, and Message is set to the task
		/// key that DoAction shows.
		/// </summary>
		private int AssignLicense(List<int> userIds)
		{
			var license = new O365UserLicense()
			{
				ItemId = PanelRequest.ItemID,
				OfferId = ddNewLicense.SelectedValue
			};
			var result = ES.Services.MicrosoftOnline.RunAssignO365LicenseTask(PanelRequest.ItemID, license, userIds.ToArray(),
				PanelSecurity.SelectedUser);
			if (result >= 0)
			{
				Message = "MOS_ASSIGN_O365_LICENSE_TASK";
				return 0;
			}
			return result;
		}

		/// <summary>
		/// Fills ddNewLicense with the O365 offers whose quota is not exhausted. The "Mos.O."
		/// prefix is removed from the value and ", seats" from the text, so a quota named
		/// "Mos.O.X1" gives the value "X1". The previous selection is restored after binding.
		/// </summary>
		private int SetAssignO365License()
		{
			var packageQuotas = PackagesHelper.GetCachedOrgStatistics(PanelRequest.ItemID);
			var offers = packageQuotas.O365Offers?.Where(x => !x.QuotaExhausted)
			  .Select(z => new ListItem()
			  {
				  Value = z.QuotaName.Replace("Mos.O.", ""),
				  Text = z.QuotaDescription.Replace(", seats", "")
			  })
			  .ToList();
			// With no O365 offer statistics, the list is left as it was.
			if (offers == null)
			{
				return 0;
			}
			offers.Insert(0, new ListItem() { Value = "", Text = "Select from List" });
			offers = RemoveAddons(offers);
			var selectedLicense = ddNewLicense.SelectedValue;
			ddNewLicense.DataSource = offers;
			ddNewLicense.DataValueField = "Value";
			ddNewLicense.DataTextField = "Text";
			ddNewLicense.DataBind();
			Utils.SelectListItem(ddNewLicense, selectedLicense);
			// The assign button is enabled only while the rebuilt list has at least one item.
			btnAssign.Enabled = ddNewLicense.Items.Count > 0;
			return 0;
		}

		/// <summary>
		/// Keeps only the offers whose value appears, compared without case, in the list returned
		/// by the service; the original order is kept.
		/// </summary>
		private List<ListItem> RemoveAddons(List<ListItem> offers)
		{
			string[] offerIdsWithoutAddons = ES.Services.MicrosoftOnline.ExcludeOfferAddonsAndNotAvailableIds(offers.Select(o => o.Value).ToArray());
			return offers.Where(o => offerIdsWithoutAddons.Any(id => id.Equals(o.Value, StringComparison.InvariantCultureIgnoreCase))).ToList();
		}
		/// <summary>
		/// The quota is enforced only when syncing. When desyncing, the check still runs but its
		/// result is ignored. A failed check returns the fixed code -3109.
		/// </summary>
		private int SetO365Sync(List<int> userIds, bool isSync)
		{
			var isAllowed = CheckO365UserQuota(userIds);
			if (isSync && !isAllowed)
			{
				return -3109;
			}
			int result = ES.Services.MicrosoftOnline.RunSyncUsersWithO365Task(PanelRequest.ItemID, userIds.ToArray(), isSync);
			if (result >= 0)
			{
				Message = "MOS_SYNC_USERS_WITH_O365_TASK";
				return 0;
			}
			return result;
		}

		/// <summary>
		/// Saves journaling settings per account through the journaling selector; the first
		/// negative result stops the loop.
		/// </summary>
		private int SetJournaling(List<int> ids)
		{
			foreach (var id in ids)
			{
				var result = wspJournalingSelect.SaveJournaling(id, null);
				if (result < 0)
				{
					return result;
				}
			}
			return 0;
		}

		/// <summary>
		/// Sets the chosen service level on all selected users after a quota check. An empty text
		/// makes no change, and an empty value clears the level by passing 0. A non-numeric value,
		/// or a level with no "ServiceLevel.&lt;name&gt;" quota in the package context, also makes
		/// no change.
		/// </summary>
		protected int ChangeUsersServiceLevel(List<int> userIds)
		{
			if (string.IsNullOrEmpty(ddlServiceLevels.SelectedText))
				return 0;

			if (string.IsNullOrEmpty(ddlServiceLevels.SelectedValue))
			{
				return ChangeUsersServiceLevels(userIds, 0);
			}
           

			int levelId;
			if (!int.TryParse(ddlServiceLevels.SelectedValue, out levelId))
			{
				return 0;
			}
			var quotaName = "ServiceLevel." + ddlServiceLevels.SelectedText;
			var cntx = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
			if (!cntx.Quotas.ContainsKey(quotaName))
			{
				return 0;
			}
			var users = userIds.Select(id => ES.Services.Organizations.GetUserGeneralSettings(PanelRequest.ItemID, id)).ToList();
			// Only users not already at the target level use up quota: with 5 selected and 2
			// already at the level, 3 more are counted.
			var additionalItems = users.Count - users.Count(x => x.LevelId == levelId);
			var packageStatistic = PackagesHelper.GetCachedOrgStatistics(PanelRequest.ItemID);
			var isAllowed = CheckServiceLevelQuota(ddlServiceLevels.SelectedText, packageStatistic.ServiceLevels, additionalItems);
			if (!isAllowed)
			{
				return -1;
			}

			return ChangeUsersServiceLevels(userIds, levelId);
		}

		protected void btnModalOk_Click(object sender, EventArgs e)
		{
			FireExecuteAction();
		}

		protected void btnModalCancel_OnClick(object sender, EventArgs e)
		{
			ResetSelection();
		}

		/// <summary>
		/// Reads each user's general settings and writes them back unchanged, except for the fields
		/// whose argument is non-null: disabled state, service level and VIP flag. When the
		/// disabled state changes, O365 enabling is set to the opposite value before the general
		/// settings are saved. The first negative result stops the loop, so earlier users keep
		/// their change.
		/// </summary>
		protected int ChangeUsersSettings(List<int> userIds, bool? disable, int? serviceLevelId, bool? isVIP)
		{
			foreach (int userId in userIds)
			{
				var settings =
					ES.Services.Organizations.GetUserGeneralSettings(PanelRequest.ItemID, userId);

				if (disable != null)
				{
					ES.Services.MicrosoftOnline.SetO365UserEnabling(PanelRequest.ItemID, userId, !disable.Value);
				}

				var result = ES.Services.Organizations.SetUserGeneralSettings(PanelRequest.ItemID, userId,
					settings.DisplayName, string.Empty,
					settings.AlternateEmailAddress,
					false,
					disable ?? settings.Disabled,
					settings.Locked,
					settings.ExcludedFromIUReport,
					settings.FirstName, settings.Initials, settings.LastName,
					settings.Address, settings.City, settings.State, settings.Zip, settings.Country,
					settings.JobTitle, settings.Company, settings.Department, settings.Office, settings.Manager != null ? settings.Manager.AccountName : string.Empty,
					settings.BusinessPhone, settings.Fax, settings.HomePhone, settings.MobilePhone, settings.Pager, settings.WebPage, settings.Notes, settings.ExternalEmail, settings.SubscriberNumber,
					serviceLevelId ?? settings.LevelId, isVIP ?? settings.IsVIP, settings.UserMustChangePassword, settings.PasswordNeverExpires, settings.OrganizationLocationId,
					settings.TwoFactorProvider, settings.ExcludeFromMailchimpSync, settings.ScreenConnectAllowed, settings.DeviceProfileOverride,
					settings.AutoRenewPassword, settings.SavePasswordToVault, settings.ExcludeFromUsersWithoutManagerReport);

				if (result < 0)
				{
					return result;
				}
			}
			return 0;
		}

		protected int ChangeUsersServiceLevels(List<int> userIds, int serviceLevelId)
		{
			foreach (int userId in userIds)
			{
				var result = ES.Services.Organizations.SetUserServiceLevel(PanelRequest.ItemID, userId, serviceLevelId);                
				if (result < 0)
				{
					return result;
				}
			}
			return 0;
		}

		/// <summary>
		/// Applies the selected mailbox plan to each user. Each user's current archiving plan and
		/// archiving flag are kept, and nothing happens for a non-numeric or negative plan ID.
		/// </summary>
		protected int SetMailboxPlan(List<int> userIds)
		{
			int mailboxPlanId;
			if (!int.TryParse(mailboxPlanSelector.MailboxPlanId, out mailboxPlanId))
			{
				return 0;
			}

			if (mailboxPlanId < 0)
			{
				return 0;
			}

			foreach (int userId in userIds)
			{
				var user = ES.Services.ExchangeServer.GetAccount(PanelRequest.ItemID, userId);
				var result = ES.Services.ExchangeServer.SetExchangeMailboxPlan(PanelRequest.ItemID, userId,
					mailboxPlanId, user.ArchivingMailboxPlanId, user.EnableArchiving);
				if (result < 0)
				{
					return result;
				}
			}

			return 0;
		}

		/// <summary>
		/// Associates the selected rule with each user. Every user is tried even after a failure,
		/// and any exceptions are thrown only at the end: a single one as is, several as an
		/// AggregateException.
		/// </summary>
		protected int AddMailboxRule(List<int> userIds)
		{
			int mailBoxRuleId;
			if (!int.TryParse(ddlRules.SelectedValue, out mailBoxRuleId))
			{
				return 0;
			}

			if (mailBoxRuleId < 0)
			{
				return 0;
			}

			var results = new List<int>();

            var exceptions = new List<Exception>();

			foreach (var userId in userIds)
			{                 
                try
                {
                    results.Add(ES.Services.ExchangeServer.AssociateExchangeMailboxRules(userId, new[] { mailBoxRuleId }));                    
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);                    
                }
			}

            if (exceptions.Count > 1)
                throw new AggregateException(exceptions);
            else if (exceptions.Count == 1)
                throw exceptions[0];

		    // Returns the first negative result, or 0 when there is none; results [0, -2, -5] give
		    // -2.
		    return results.FirstOrDefault(o => o < 0);
		}

		/// <summary>
		/// A failed mailbox-type quota check returns -2607 before any mailbox is changed.
		/// </summary>
		protected int ConvertMailbox(List<int> userIds)
		{
			if (!CheckMailboxTypesQuota(userIds, selMailboxType.SelectedType))
				return -2607;
			foreach (int userId in userIds)
			{
				var result = ES.Services.ExchangeServer.SetMailboxType(PanelRequest.ItemID, userId, selMailboxType.SelectedType);
				if (result < 0)
				{
					return result;
				}
			}
			return 0;
		}

		/// <summary>
		/// Queues one scheduler task that creates personal folders for all selected users, rather
		/// than creating them here. decimal.Parse throws on a non-numeric size, and DoAction
		/// catches it.
		/// </summary>
		protected int CreatePersonalFolder(List<int> userIds)
		{
			int enterpriseFolderSize = (int)(decimal.Parse(txtFolderSize.Text)*OneGb);

                var packageStatistic = PackagesHelper.GetCachedOrgStatistics(PanelRequest.ItemID);
                // A value of -1 in an allocation is unlimited. In that case the selected user
                // count, or the size times that count, is passed as the limit. Otherwise the
                // remainder is passed; for example, 10 allocated and 7 created gives 3.
                var userFoldersLimit = packageStatistic.AllocatedEnterpriseStoragePersonalFolders != -1 ? packageStatistic.AllocatedEnterpriseStoragePersonalFolders - packageStatistic.CreatedEnterpriseStoragePersonalFolders : userIds.Count;
                var userSpaceLimit = packageStatistic.AllocatedEnterpriseStoragePersonalFoldersSpaces != -1 ?
                    packageStatistic.AllocatedEnterpriseStoragePersonalFoldersSpaces - packageStatistic.UsedEnterpriseStoragePersonalFoldersSpaces : enterpriseFolderSize * userIds.Count;

                var schedule = new ScheduleInfo();
                #region Schedule Parameters
                var parameters = new[]
                    {
                        new ScheduleTaskParameterInfo
                            {TaskId = "SCHEDULE_TASK_CREATE_PERSONAL_FOLDER", DataType = ScheduleTaskParameterType.Int, ParameterId = "FOLDER_SIZE", ParameterValue = enterpriseFolderSize.ToString()},
                        new ScheduleTaskParameterInfo
                            {TaskId = "SCHEDULE_TASK_CREATE_PERSONAL_FOLDER", DataType = ScheduleTaskParameterType.Boolean, ParameterId = "FOLDER_QUOTA_TYPE", ParameterValue = rbtnQuotaHard.Checked.ToString()},
                        new ScheduleTaskParameterInfo
                            {TaskId = "SCHEDULE_TASK_CREATE_PERSONAL_FOLDER", DataType = ScheduleTaskParameterType.String, ParameterId = "USER_IDS", ParameterValue = string.Join(",", userIds)},
                        new ScheduleTaskParameterInfo
                            {TaskId = "SCHEDULE_TASK_CREATE_PERSONAL_FOLDER", DataType = ScheduleTaskParameterType.String, ParameterId = "ITEM_ID", ParameterValue = PanelRequest.ItemID.ToString()},
						new ScheduleTaskParameterInfo
                            {TaskId = "SCHEDULE_TASK_CREATE_PERSONAL_FOLDER", DataType = ScheduleTaskParameterType.String, ParameterId = "DRIVE_LETTER", ParameterValue = driveLetter.DriveLetter},
                        new ScheduleTaskParameterInfo
                            {TaskId = "SCHEDULE_TASK_CREATE_PERSONAL_FOLDER", DataType = ScheduleTaskParameterType.String, ParameterId = "INITIATOR_ID", ParameterValue = PanelSecurity.LoggedUserId.ToString()},
                        new ScheduleTaskParameterInfo
                            {TaskId = "SCHEDULE_TASK_CREATE_PERSONAL_FOLDER", DataType = ScheduleTaskParameterType.String, ParameterId = "AVAILABLE_NUMBER_FOLDERS", ParameterValue = userFoldersLimit.ToString()},
                        new ScheduleTaskParameterInfo
                            {TaskId = "SCHEDULE_TASK_CREATE_PERSONAL_FOLDER", DataType = ScheduleTaskParameterType.String, ParameterId = "AVAILABLE_SPACE", ParameterValue = userSpaceLimit.ToString()}
                    };
                #endregion

                schedule.PackageId = PanelSecurity.PackageId;
				schedule.TaskId = "SCHEDULE_TASK_CREATE_PERSONAL_FOLDER";
				schedule.ScheduleName = "Create personal folder";
				schedule.ScheduleTypeId = "OneTime";
                schedule.FromTime = new DateTime(2000, 1, 1, 0, 0, 0);
                schedule.ToTime = new DateTime(2000, 1, 1, 23, 59, 59);
                schedule.Interval = 3600;
                // A one-time schedule that starts one minute from now; all task inputs travel in
                // the parameter list above.
                schedule.StartTime = DateTime.Now.AddMinutes(1);
				schedule.MaxExecutionTime = int.MaxValue;
				schedule.PriorityId = "Normal";
				schedule.Enabled = true;
                schedule.WeekMonthDay = 1;
				schedule.HistoriesNumber = 0;
				schedule.Parameters = parameters;
				schedule.Status = ScheduleStatus.OneTime;

				ES.Services.Scheduler.AddSchedule(schedule);
			    FolderResultsPanel.Visible = true;
			    tblActions.Update();
			    // The task is already queued when this check runs; a negative remaining count only
			    // makes DoAction report a failure.
			    if (userFoldersLimit < 0)
			        return -1;

			    return 0;
		}

        /// <summary>
        /// Deletes each selected user's personal folder and records one BulkResult per user. A
        /// missing folder gives a warning, and a failed delete or an exception gives an error. The
        /// results are shown in gvFolderResults, and -1 is returned if any user ended in error.
        /// </summary>
        protected int RemovePersonalFolder(List<int> userIds)
        {
            var users = new List<BulkResult>();

            int affectedCount = 0;
            foreach (int userId in userIds)
            {
                var user = ES.Services.Organizations.GetUserGeneralSettings(PanelRequest.ItemID, userId);
                var up = new BulkResult()
                {
                    UserId = user.AccountId,
                    UserName = user.AccountName,
                };
            try
              {
                    var folder = ES.Services.EnterpriseStorage.GetPersonalFolder(PanelRequest.ItemID, userId, false);
                    if (folder == null)
                    {
                        up.StatusCode = WARNING_DISABLE_PERSONAL_FOLDER_NOT_EXIST;
                    }
                    else
                    {
                        if (!ES.Services.EnterpriseStorage.DeleteEnterpriseFolder(PanelRequest.ItemID,
                                folder.Name)
                            .IsSuccess)
                        {
                            up.StatusCode = ERROR_GROUP_ACTION_PERSONAL_FOLDER;
                        }
                    }

                    if (string.IsNullOrEmpty(up.StatusCode))
              {
                    up.StatusCode = SUCCESS_GROUP_ACTION_PERSONAL_FOLDER;
                        affectedCount += 1;
              }
              }
              catch
              {
                    up.StatusCode = ERROR_GROUP_ACTION_PERSONAL_FOLDER;
                }

                users.Add(up);
            }
            int result = PrepareBulkResult(ref users) ? 0 : -1;
            gvFolderResults.DataSource = users;
            gvFolderResults.DataBind();
            FolderResultsPanel.Visible = true;
            return result;
        }


        /// <summary>
        /// Success holds only if every status is either the success key or the not-exist warning.
        /// Each key is then replaced in place by its localized text, so the keys cannot be compared
        /// after this call.
        /// </summary>
        private bool PrepareBulkResult(ref List<BulkResult> results)
        {
            bool isSuccess = true;
            foreach (var up in results)
            {
                if (up.StatusCode != SUCCESS_GROUP_ACTION_PERSONAL_FOLDER && up.StatusCode != WARNING_DISABLE_PERSONAL_FOLDER_NOT_EXIST)
                {
                    isSuccess = false;
                }

                up.StatusCode = GetSharedLocalizedString(up.StatusCode);
            }

            return isSuccess;
        }

		/// <summary>
		/// Sends a password-reset email to each user; service results are not checked, and 0 is
		/// returned.
		/// </summary>
		protected int SendPasswordResetEmails(List<int> userIds)
		{
			foreach (var userId in userIds)
				ES.Services.Organizations.SendResetUserPasswordEmail(PanelRequest.ItemID, userId, "Group action", null, false);

			return 0;
		}

		/// <summary>
		/// Sends an SMS reset link to each user except those without a mobile number. The skip list
		/// comes from UserIds through GetAccountsWithoutPhone, not from the userIds argument.
		/// </summary>
		protected int SendPasswordResetSms(List<int> userIds)
		{
			var accountsWithoutPhone = GetAccountsWithoutPhone();
			var usersToProcess = userIds.Except(accountsWithoutPhone.Select(x => x.AccountId));
			foreach (var userId in usersToProcess)
				ES.Services.Organizations.SendResetUserPasswordLinkSms(PanelRequest.ItemID, userId, "Group action",
					false, null);

			return 0;
		}

		/// <summary>
		/// For each support service level, counts the selected users not already at that level and
		/// adds the level to a local list when CheckServiceLevelQuota allows that many more.
		/// </summary>
		protected void FillServiceLevelsList()
		{
			var users = UserIds.Select(id => ES.Services.Organizations.GetUserGeneralSettings(PanelRequest.ItemID, id)).ToList();
			var packageContext = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
			if (packageContext.Groups.ContainsKey("Service Levels"))
			{
				var accounts = new List<ServiceLevel>();
				var serviceLevels = ES.Services.Organizations.GetSupportServiceLevels();
				foreach (var serviceLevel in serviceLevels)
				{
					var additionalItems = users.Count - users.Count(x => x.LevelId == serviceLevel.LevelId);
					var packageStatistic = PackagesHelper.GetCachedOrgStatistics(PanelRequest.ItemID);
					if (CheckServiceLevelQuota(serviceLevel.LevelName, packageStatistic.ServiceLevels, additionalItems))
						accounts.Add(serviceLevel);
				}
			}
		}

		/// <summary>
		/// Matches the quota whose name without the "ServiceLevel." prefix equals the level name; a
		/// missing quota fails and -1 means unlimited. For example, 10 allocated, 8 used and 3 more
		/// gives 10 &gt;= 11, so the check fails.
		/// </summary>
		private bool CheckServiceLevelQuota(string serviceLevelName, List<QuotaValueInfo> quotas, int itemCount)
		{
			var serviceLevelQuota = quotas.FirstOrDefault(q => q.QuotaName.Replace("ServiceLevel.", "") == serviceLevelName);
			if (serviceLevelQuota == null)
			{
				return false;
			}
			if (serviceLevelQuota.QuotaAllocatedValue == -1)
				return true;
			return serviceLevelQuota.QuotaAllocatedValue >= serviceLevelQuota.QuotaUsedValue + itemCount;
		}

		/// <summary>
		/// A negative location ID makes no change; otherwise each user gets the location, and the
		/// first negative result stops the loop.
		/// </summary>
		protected int SetOrganizationLocation(List<int> userIds)
		{
			if (locationSelector.LocationIdInt < 0)
			{
				return 0;
			}
			foreach (int userId in userIds)
			{

				var result = ES.Services.Organizations.SetExchangeAccountLocationId(PanelRequest.ItemID, userId, locationSelector.LocationIdInt);

				if (result < 0)
				{
					return result;
				}
			}
			return 0;
		}

		/// <summary>
		/// Without the MicrosoftOnlineServices group the check fails. Only selected users that are
		/// not yet O365 accounts count toward the quota: 20 allocated, 18 used and 2 new passes.
		/// </summary>
		private bool CheckO365UserQuota(List<int> userIds)
		{
			if (!PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId).Groups.ContainsKey("MicrosoftOnlineServices"))
			{
				return false;
			}
			var packageStatistics = ES.Services.Organizations.GetOrganizationStatistics(PanelRequest.ItemID);
			if (packageStatistics.AllocatedO365Users == -1)
			{
				return true; // -1: unlimited
			}
			var users = userIds.Select(id => ES.Services.Organizations.GetUserGeneralSettings(PanelRequest.ItemID, id)).ToList();
			var additionalItems = users.Count(x => !x.IsO365Account);
			return packageStatistics.AllocatedO365Users >= packageStatistics.O365Users + additionalItems;
		}

		/// <summary>
		/// Counts the selected users that are not already of the target kind and compares the
		/// result with that kind's quota. Resource and equipment share one quota; an unknown type
		/// fails. For example, 5 selected with 1 already shared, against 10 allocated and 7
		/// created, gives 10 &gt;= 11, so it fails.
		/// </summary>
		private bool CheckMailboxTypesQuota(List<int> userIds, int accountTypeId)
		{
			var packageStatistics = ES.Services.ExchangeServer.GetOrganizationStatistics(PanelRequest.ItemID);
			var users = userIds.Select(id => ES.Services.Organizations.GetUserGeneralSettings(PanelRequest.ItemID, id)).ToList();
			int additionalItems; //count of mailboxes that new type consumes
			switch (accountTypeId)
			{
				case (int)ExchangeAccountType.Mailbox:
					if (packageStatistics.AllocatedMailboxes == -1)
						return true;
					additionalItems = users.Count - users.Count(x => x.AccountType == ExchangeAccountType.Mailbox);
					return packageStatistics.AllocatedMailboxes >= packageStatistics.CreatedMailboxes + additionalItems;
				case (int)ExchangeAccountType.Resource:
				case (int)ExchangeAccountType.Equipment:
					if (packageStatistics.AllocatedResourceMailboxes == -1)
						return true;
					additionalItems = users.Count - users.Count(x => x.AccountType == ExchangeAccountType.Equipment || x.AccountType == ExchangeAccountType.Resource);
					return packageStatistics.AllocatedResourceMailboxes >= packageStatistics.CreatedResourceMailboxes + additionalItems;
				case (int)ExchangeAccountType.SharedMailbox:
					if (packageStatistics.AllocatedSharedMailboxes == -1)
						return true;
					additionalItems = users.Count - users.Count(x => x.AccountType == ExchangeAccountType.SharedMailbox);
					return packageStatistics.AllocatedSharedMailboxes >= packageStatistics.CreatedSharedMailboxes + additionalItems;
				default:
					break;
			}
			return false;
		}

		/// <summary>
		/// If any selected user lacks a mobile number, those users are listed in the notification
		/// panel and nothing runs yet; otherwise the action runs at once.
		/// </summary>
		protected void CheckUsersHaveMobilePhone()
		{
			var accountsWithoutPhone = GetAccountsWithoutPhone();

			if (accountsWithoutPhone.Any())
			{
				repAccountsWithoutPhone.DataSource = accountsWithoutPhone;
				repAccountsWithoutPhone.DataBind();
				PasswordResetNotificationPanel.Visible = true;
			}
			else
				FireExecuteAction();
		}

		/// <summary>
		/// Makes one service call per selected user and keeps those whose mobile phone is null or
		/// empty.
		/// </summary>
		protected List<OrganizationUser> GetAccountsWithoutPhone()
		{
			var users = UserIds;
			var accountsWithoutPhone = new List<OrganizationUser>();

			foreach (var userId in users)
			{
				var user = ES.Services.Organizations.GetUserGeneralSettings(PanelRequest.ItemID, userId);
				if (string.IsNullOrEmpty(user.MobilePhone))
				{
					accountsWithoutPhone.Add(user);
				}
			}
			return accountsWithoutPhone;
		}

		/// <summary>
		/// Clears the disclaimer by passing -1 for each user; SetDisclaimers never sends a negative
		/// ID.
		/// </summary>
		private int UnsetDisclaimers(List<int> userIds)
		{
			foreach (int userAccId in userIds)
			{
				var result = ES.Services.ExchangeServer.SetExchangeAccountDisclaimerId(PanelRequest.ItemID, userAccId, -1);
				if (result < 0)
				{
					return result;
				}
			}
			return 0;
		}

		/// <summary>
		/// Applies the selected disclaimer to each user; nothing happens for a non-numeric or
		/// negative ID, and the first negative result stops the loop.
		/// </summary>
		private int SetDisclaimers(List<int> userIds)
		{
			int disclaimerId;
			if (!int.TryParse(ddlDisclaimers.SelectedValue, out disclaimerId))
			{
				return 0;
			}

			if (disclaimerId < 0)
			{
				return 0;
			}

			foreach (int userId in userIds)
			{                
				var result = ES.Services.ExchangeServer.SetExchangeAccountDisclaimerId(PanelRequest.ItemID, userId,
					disclaimerId);
				if (result < 0)
				{
					return result;
				}
			}

			return 0;
		}

		/// <summary>
		/// Rebuilds the disclaimer list on every request and restores the previous selection.
		/// </summary>
		private void FillDisclaimersList()
		{
			var disclaimers = ES.Services.ExchangeServer.GetExchangeDisclaimers(PanelRequest.ItemID);

			var selectedDisclaimer = ddlDisclaimers.SelectedValue;

			ddlDisclaimers.Items.Clear();

			foreach (var disclaimer in disclaimers)
			{
				ddlDisclaimers.Items.Add(new ListItem(disclaimer.DisclaimerName,
					disclaimer.ExchangeDisclaimerId.ToString()));
			}

			Utils.SelectListItem(ddlDisclaimers, selectedDisclaimer);
		}

		/// <summary>
		/// Keeps only the selected users that are O365 accounts and joins their IDs with commas, so
		/// IDs 4 and 9 give "4,9". It then redirects to the given control's edit page with that
		/// list.
		/// </summary>
		private void SetChangeO365UsersLicenses(string control)
		{
			var accountIds = new List<int>();

			foreach (var accountid in UserIds)
			{
				if (ES.Services.ExchangeServer.GetAccount(PanelRequest.ItemID, accountid).IsO365Account)
					accountIds.Add(accountid);
			}

			var ids = accountIds.Aggregate("", (s, i) => s + i.ToString() + ",").TrimEnd(',');

			var redirectUrl = PortalControlBase.EditUrlStat(Request["pid"], HostModule.ModuleID, "ItemID",
				PanelRequest.ItemID.ToString(), control, "SpaceID=" + PanelRequest.SpaceID.ToString(),
				"AccountIds=" + ids);

			Response.Redirect(redirectUrl);
		}

		/// <summary>
		/// Returns the last service result when none is negative, so a positive code from the final
		/// user can be returned.
		/// </summary>
		protected int SetEmailSecurity(List<int> userIds, bool security)
		{
			var result = 0;
			foreach (var userId in userIds)
			{
				result = ES.Services.ExchangeServer.SetEmailSecurity(PanelRequest.ItemID, userId, security, true);
				if (result < 0)
				{
					return result;
				}
			}

			return result;
		}
		/// <summary>
		/// The frequency is read from the drop-down inside the loop; Convert.ToInt32 throws if the
		/// value is not numeric.
		/// </summary>
		protected int EnableDailyJournalEmail(List<int> userIds)
		{
			var result = 0;
			foreach (var userId in userIds)
			{
				var protectionReportFrequency = (EmailSecurityRecipientProtectionReportFrequencyEnum)Convert.ToInt32(ddlEmailProtectionReportFrequency.SelectedValue);
				result = ES.Services.ExchangeServer.EnableDailyJournalEmail(PanelRequest.ItemID, userId, protectionReportFrequency);
				if (result < 0)
				{
					return result;
				}
			}
			return result;
		}
		/// <summary>
		/// Disables the daily journal email for each user; the first negative result stops the
		/// loop, and otherwise the last result is returned.
		/// </summary>
		protected int DisableDailyJournalEmail(List<int> userIds)
		{
			var result = 0;
			foreach (var userId in userIds)
			{
				result = ES.Services.ExchangeServer.DisableDailyJournalEmail(PanelRequest.ItemID, userId);
				if (result < 0)
				{
					return result;
				}
			}
			return result;
		}

	}
}

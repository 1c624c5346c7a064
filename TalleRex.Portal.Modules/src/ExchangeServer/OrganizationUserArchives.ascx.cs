/*
 * Shows a user's mailbox archives in a grid and lets the operator queue a one-time scheduled
 * export of the on-premise or online mailbox to PST, download or delete an archive, or reset the
 * account status. On first load it binds the user or deleted-user header, decides from quotas and
 * account data which export buttons are visible, and binds the grid. On every request
 * BindScheduleButtons reads the account status and drives the button state. While the status is an
 * archiving state, exports are disabled and reset is offered. Once it leaves those states after an
 * archive was seen running, the page redirects to itself. The export handlers set the status
 * before adding the schedule, so the next request already sees the archiving state.
 */
using System;
using System.Linq;
using System.Threading;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Extensions;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ExchangeServer
{
	public class OrganizationUserArchives : TalleRexModuleBase
	{
		/// <summary>
		/// Filled lazily by the Cntx property and reused for the rest of this control instance.
		/// </summary>
		private PackageContext _cntx;
		/// <summary>
		/// Parameter ids passed to the export schedule task by CreateSchedule.
		/// </summary>
		private string _organizationItemIdParameterId = "ITEM_ID";
		private string _mailboxSmtpAddressParameterId = "MAILBOX_SMTP_ADDRESS";
		private string _storePathParameterId = "STORE_PATH";
		private string _enableMailboxArchivingParameterId = "ARCHIVE_MAILBOX";
		private string _enableOnlineMailboxArchivingParameterId = "ARCHIVE_ONLINE_MAILBOX";
		private string _archivesLinkParameterId = "ARCHIVES_LINK";
		private string _removeScheduleAfterExecutionParameterId = "REMOVE_SCHEDULE_AFTER_EXECUTION";
		/// <summary>
		/// Format string for the schedule name; {0} is the account's user principal name.
		/// </summary>
		private string _exportExchangeOnlineMailbox = "Archiving Mailboxes: {0}";
		private string _deletedById = "DELETED_BY_ID";
		private string _accountId = "ACCOUNT_ID";

		protected EnableAsyncTasksSupport asyncTasks;
		protected System.Web.UI.Timer tasksTimer;

		protected UserControls.UserTitle UserTitle;
		protected HiddenField hdUserPrincipalName;
		protected HiddenField organizationPackageId;
		protected HiddenField hdArchivingMode;
		protected HiddenField hdGridRowCounter;
		protected UpdatePanel archivesUpdatePanel;
		protected Portal.UserControls.SimpleMessageBox messageBox;
		protected UserControls.DeletedUserTabs DeletedUserTabs;
		protected UserControls.UserTabs UserTabs;
		protected SkinControls.SimpleButton btExportOnpremiseMailbox;
		protected SkinControls.SimpleButton btExportOnlineMailbox;
		protected SkinControls.SimpleButton btResetAccountState;
		protected GridView gvArchives;
		protected SkinControls.SimpleButton btnExit;

		/// <summary>
		/// True when the control key contains "deleted" in any letter case. It selects the
		/// deleted-user tabs in BindSettings and the return list in btnExit_Click.
		/// </summary>
		public bool IsDeletedUser
		{
			get
			{
				return PanelRequest.Ctl.ToLowerInvariant().Contains("deleted");
			}
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// Registers this control's own unique ID so that postbacks targeting it pass ASP.NET
			// event validation.
			Page.ClientScript.RegisterForEventValidation(UniqueID);
			base.Render(writer);
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				// BindSettings runs before BindScheduleButtons, so button visibility is set from
				// quotas before their text and enabled state are applied.
				BindSettings();
				var organization = ES.Services.Organizations.GetOrganization(PanelRequest.ItemID);
				organizationPackageId.Value = organization.PackageId.ToString();

				BindScheduleButtons();

                // Marks an archive as already running on first load, for example status
                // ArchivingOnline gives a disabled button and "notEmpty". This arms the reload
                // redirect in BindScheduleButtons for when the status returns to a non-archiving
                // value.
                hdArchivingMode.Value = btExportOnpremiseMailbox.Enabled ? "" : "notEmpty";
            }

            // Runs on every request, so a postback made after the task finishes sees the new
            // account status.
            BindScheduleButtons();
		}

		private void BindScheduleButtons()
		{
			var account = ES.Services.ExchangeServer.GetAccount(PanelRequest.ItemID, PanelRequest.AccountID);

			// ArchivingOnlineAndOnpremise counts as in progress for both buttons, so both labels
			// get the "(Archiving...)" text.
			if (account.AccountStatus == ExchangeAccountStatus.ArchivingOnpremise || account.AccountStatus == ExchangeAccountStatus.ArchivingOnlineAndOnpremise)
			{
				// The ?? falls back to the English text when no localized string is found.
				btExportOnpremiseMailbox.Text = GetLocalizedString("btExportOnpremiseMailboxes.Text.Process") ?? "Archive on-premise Mailbox to PST (Archiving...)";
			}
			else
			{
				btExportOnpremiseMailbox.Text = GetLocalizedString("btExportOnpremiseMailboxes.Text") ?? "Archive on-premise Mailbox to PST";
			}

			if (account.AccountStatus == ExchangeAccountStatus.ArchivingOnline || account.AccountStatus == ExchangeAccountStatus.ArchivingOnlineAndOnpremise)
			{
				btExportOnlineMailbox.Text = GetLocalizedString("btExportOnlineMailboxes.Text.Process") ?? "Archive online Mailbox to PST (Archiving...)";
			}
			else
			{
				btExportOnlineMailbox.Text = GetLocalizedString("btExportOnlineMailboxes.Text") ?? "Archive online Mailbox to PST";
			}

			// Any archiving state, one-sided or both, disables both exports, so only one export
			// can be queued per account at a time.
			if (account.AccountStatus == ExchangeAccountStatus.ArchivingOnpremise
				|| account.AccountStatus == ExchangeAccountStatus.ArchivingOnline
				|| account.AccountStatus == ExchangeAccountStatus.ArchivingOnlineAndOnpremise)
			{

				btExportOnpremiseMailbox.Enabled = false;
				btExportOnlineMailbox.Enabled = false;
				btResetAccountState.Visible = true;
				BindArchivesGrid();
				archivesUpdatePanel.Update();
			}
			else
			{
				btExportOnpremiseMailbox.Enabled = true;
				btExportOnlineMailbox.Enabled = true;
				btResetAccountState.Visible = false;
				// hdArchivingMode is non-empty only if an archive was running when this page state
				// was produced. Redirecting issues a fresh GET, where IsPostBack is false, so the
				// grid is rebound and the hidden field is recomputed.
				if (!hdArchivingMode.Value.IsNullOrEmpty())
				{
					Response.Redirect(Request.Url.ToString());
				}
			}
		}

		/// <summary>
		/// Used on first load and after an archive is deleted. It rebinds the grid, the header for
		/// a live or deleted user, and the export button visibility.
		/// </summary>
		private void BindSettings()
		{
			BindArchivesGrid();
			var account = ES.Services.ExchangeServer.GetAccount(PanelRequest.ItemID, PanelRequest.AccountID);
			if (IsDeletedUser)
			{
				BindDeletedUserSettings(account);
			}
			else
			{
				BindUserSettings();
			}
			BindExchangeOnline(account);
		}

		private void BindExchangeOnline(ExchangeAccount account)
		{
			hdUserPrincipalName.Value = account.UserPrincipalName;

			// The on-premise export shows only if the account is not a public folder and the
			// "Exchange2013.EnableMailboxArchiving" quota passes.
			btExportOnpremiseMailbox.Visible = account.AccountType != ExchangeAccountType.PublicFolder &&
											   Utils.CheckQouta("Exchange2013.EnableMailboxArchiving", Cntx);

			bool enableMailboxArchiving = false;

			// Any exception from the quota check or the online mailbox lookup hides the online
			// export instead of failing the page.
			try
			{
				enableMailboxArchiving = Utils.CheckQouta("Mos.EnableMailboxArchiving", Cntx);
				// All three must hold: the account is an Office 365 account, the quota passes, and
				// an online mailbox exists for the UPN.
				btExportOnlineMailbox.Visible = account.IsO365Account && enableMailboxArchiving && 
                    ES.Services.ExchangeOnline.GetExchangeOnlineMailbox(PanelRequest.ItemID, account.UserPrincipalName) != null;
			}
			catch (Exception)
			{
				btExportOnlineMailbox.Visible = false;
			}
		}

		/// <summary>
		/// Archives are fetched from the server on each call; nothing is cached in the page.
		/// </summary>
		private void BindArchivesGrid()
		{
			var exchangeAccountArchives = ES.Services.Organizations.GetExchangeAccountArchives(PanelRequest.ItemID, PanelRequest.AccountID);
			gvArchives.DataSource = exchangeAccountArchives;
			gvArchives.DataBind();
		}

		private void BindDeletedUserSettings(ExchangeAccount account)
		{
			DeletedUserTabs.Visible = true;
			UserTitle.DisplayName.Text = account.DisplayName;
		}

		private void BindUserSettings()
		{
			UserTabs.Visible = true;
			var account = ES.Services.Organizations.GetUserGeneralSettings(PanelRequest.ItemID, PanelRequest.AccountID);
			UserTitle.User = account;
		}

		protected void btnExit_Click(object sender, EventArgs e)
		{
			string url;
			if (PanelRequest.Context == "Mailbox")
			{
				url = PortalUtils.EditUrl("ItemID", PanelRequest.ItemID.ToString(), "mailboxes", "SpaceID=" + PanelSecurity.PackageId);
			}
			else if (IsDeletedUser)
			{
				url = PortalUtils.EditUrl("ItemID", PanelRequest.ItemID.ToString(), "deleted_users", "SpaceID=" + PanelSecurity.PackageId);
			}
			else
			{
				url = PortalUtils.EditUrl("ItemID", PanelRequest.ItemID.ToString(), "users", "SpaceID=" + PanelSecurity.PackageId);
			}

			Response.Redirect(url);
		}

		public string GetArchiveSize(long? size)
		{
			return !size.HasValue ? string.Empty : UiHelper.BytesSizeToString(size.Value);
		}

		#region Event Handlers

		/// <summary>
		/// CommandArgument carries the archive id. It is parsed before either branch and outside
		/// both try blocks.
		/// </summary>
		protected void gvMailboxes_RowCommand(object sender, GridViewCommandEventArgs e)
		{
			var archiveId = int.Parse(e.CommandArgument.ToString());

			if (e.CommandName == @"DeleteItem")
			{
				try
				{
					ES.Services.Organizations.DeleteMailboxArchive(PanelRequest.PackageID, PanelRequest.ItemID, PanelRequest.AccountID, archiveId);
					// BindSettings rebinds the grid, so the deleted row disappears.
					BindSettings();
					messageBox.ShowSuccessMessage("EXCHANGE_ARCHIVE_DELETION");
				}
				catch (Exception ex)
				{

					messageBox.ShowErrorMessage("EXCHANGE_ARCHIVE_DELETION", ex);
				}
			}
			else if (e.CommandName == @"Download")
			{
				// The list is fetched again to find this archive's path; only its file name part
				// becomes the download name.
				var archive =
					ES.Services.Organizations.GetExchangeAccountArchives(PanelRequest.ItemID, PanelRequest.AccountID)
						.First(x => x.Id == archiveId);
				try
				{
					// The download is given a callback that fetches each chunk of the archive file
					// from the server by offset and buffer length.
					Response.Download(System.IO.Path.GetFileName(archive.ArchivePath),
						(offset, bufferLength) => ES.Services.Organizations.GetArchiveFileBinaryChunkById(
						   PanelSecurity.PackageId, PanelRequest.ItemID, PanelRequest.AccountID, archiveId, offset, bufferLength));
					Response.Redirect(Request.Url.ToString());
				}
				catch (Exception ex)
				{					
					messageBox.ShowErrorMessage("ARCHIVE_FILE_READ_FILE", ex);
				}
			}			
		}

		/// <summary>
		/// The account status is set first, so BindScheduleButtons below already sees
		/// ArchivingOnpremise and disables both exports. The request then pauses for 5 seconds
		/// before the grid is rebound and counted.
		/// </summary>
		protected void btExportOnpremiseMailbox_Click(object sender, EventArgs e)
		{
			try
			{
				ES.Services.ExchangeServer.UpdateAccountStatus(GetAccountUserPrincipalName(), ExchangeAccountStatus.ArchivingOnpremise);
				var schedule = CreateSchedule("true", "OneTime", ArchivingType.Onpremise);
				ES.Services.Scheduler.AddScheduleWithNoRestrictions(schedule);
				Thread.Sleep(5000);
				messageBox.ShowSuccessMessage("MAILBOXES_EXPORT");
				BindArchivesGrid();				
				// Records the grid's row count at the time the export was queued.
				hdGridRowCounter.Value = gvArchives.Rows.Count.ToString();

				BindScheduleButtons();
				archivesUpdatePanel.Update();
				// This is set after BindScheduleButtons, so this request does not redirect. A
				// later request that finds the status no longer archiving does.
				hdArchivingMode.Value = "notEmpty";
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("EXCHANGE_ARCHIVE_FAILED", ex);
			}
		}

		/// <summary>
		/// Same flow as the on-premise export, but with ArchivingOnline status and
		/// ArchivingType.Online.
		/// </summary>
		protected void btExportOnlineMailbox_OnClick(object sender, EventArgs e)
		{
			try
			{
				ES.Services.ExchangeServer.UpdateAccountStatus(GetAccountUserPrincipalName(), ExchangeAccountStatus.ArchivingOnline);
				var schedule = CreateSchedule("true", "OneTime", ArchivingType.Online);
				ES.Services.Scheduler.AddScheduleWithNoRestrictions(schedule);
				Thread.Sleep(5000);
				messageBox.ShowSuccessMessage("MAILBOXES_EXPORT");
				BindArchivesGrid();
				
				hdGridRowCounter.Value = gvArchives.Rows.Count.ToString();

				BindScheduleButtons();
				archivesUpdatePanel.Update();
				hdArchivingMode.Value = "notEmpty";
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("EXCHANGE_ARCHIVE_FAILED", ex);
			}
		}

        #endregion

		/// <summary>
		/// Chooses which of the ARCHIVE_MAILBOX and ARCHIVE_ONLINE_MAILBOX flags CreateSchedule
		/// sets to "True"; Both sets both.
		/// </summary>
		private enum ArchivingType
		{
			Online,
			Onpremise,
			Both
		}
		/// <summary>
		/// Loaded once from the package cache for the current space, then kept in _cntx.
		/// </summary>
		private PackageContext Cntx
		{
			get { return _cntx ?? (_cntx = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId)); }
		}		

		/// <summary>
		/// Reads the account from the server on each call.
		/// </summary>
		private string GetAccountUserPrincipalName()
		{
			var account = ES.Services.ExchangeServer.GetAccount(PanelRequest.ItemID, PanelRequest.AccountID);
			return account.UserPrincipalName;
		}

		/// <summary>
		/// Builds a schedule for the mailbox export task. Flags come from bool.ToString: Onpremise
		/// gives ARCHIVE_MAILBOX "True" and ARCHIVE_ONLINE_MAILBOX "False". DELETED_BY_ID carries
		/// the logged-in user id, and ARCHIVES_LINK carries the current page URL. The window spans
		/// a whole day, with an Interval of 60*60*24 = 86400. It starts now and is owned by the
		/// organization's package, not the current space.
		/// </summary>
		private ScheduleInfo CreateSchedule(string removeScheduleAfterExecution, string scheduleTypeId, ArchivingType archivingType)
		{
			var userPrincipalName = GetAccountUserPrincipalName();
			var organization = ES.Services.Organizations.GetOrganization(PanelRequest.ItemID);
			return new ScheduleInfo()
			{
				Parameters = new[]
				{
					new ScheduleTaskParameterInfo
					{
						// Every parameter repeats the schedule's TaskId.
						TaskId = "SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX",
						DataType = ScheduleTaskParameterType.String,
						ParameterId = _mailboxSmtpAddressParameterId,
						ParameterValue = userPrincipalName
					},
					new ScheduleTaskParameterInfo
					{
						TaskId = "SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX",
						DataType = ScheduleTaskParameterType.String,
						ParameterId = _accountId,
						ParameterValue = PanelRequest.AccountID.ToString(),
                    },
					new ScheduleTaskParameterInfo
					{
						TaskId = "SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX",
						DataType = ScheduleTaskParameterType.String,
						ParameterId = _organizationItemIdParameterId,
						ParameterValue = PanelRequest.ItemID.ToString()
					},
					new ScheduleTaskParameterInfo
					{
						TaskId = "SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX",
						DataType = ScheduleTaskParameterType.Boolean,
						ParameterId = _removeScheduleAfterExecutionParameterId,
						ParameterValue = removeScheduleAfterExecution
					},
					new ScheduleTaskParameterInfo
					{
						TaskId = "SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX",
						DataType = ScheduleTaskParameterType.String,
						ParameterId = _storePathParameterId,
						ParameterValue = ""
					},
					new ScheduleTaskParameterInfo
					{
						TaskId = "SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX",
						DataType = ScheduleTaskParameterType.String,
						ParameterId = _enableMailboxArchivingParameterId,
						ParameterValue = (archivingType == ArchivingType.Onpremise || archivingType == ArchivingType.Both).ToString()
					},
					new ScheduleTaskParameterInfo
					{
						TaskId = "SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX",
						DataType = ScheduleTaskParameterType.String,
						ParameterId = _enableOnlineMailboxArchivingParameterId,
						ParameterValue = (archivingType == ArchivingType.Online || archivingType == ArchivingType.Both).ToString()
					},
					new ScheduleTaskParameterInfo
					{
						TaskId = "SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX",
						DataType = ScheduleTaskParameterType.Number,
						ParameterId = _deletedById,
						ParameterValue = PanelSecurity.LoggedUserId.ToString()
					},
					new ScheduleTaskParameterInfo
					{
						TaskId = "SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX",
						DataType = ScheduleTaskParameterType.String,
						ParameterId = _archivesLinkParameterId,
						ParameterValue = Request.Url.ToString()
					}
				},
				PackageId = organization.PackageId,
				TaskId = "SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX",
				ScheduleName = string.Format(_exportExchangeOnlineMailbox, userPrincipalName),
				ScheduleTypeId = scheduleTypeId,
				FromTime = new DateTime(2000, 01, 01, 00, 00, 00),
				ToTime = new DateTime(2000, 01, 01, 23, 59, 59),
				Interval = 60 * 60 * 24,
				StartTime = DateTime.Now,
				MaxExecutionTime = int.MaxValue,
				PriorityId = "Normal",
				Enabled = true,
				WeekMonthDay = 1,
				HistoriesNumber = 0
			};
		}

		/// <summary>
		/// Sets the status back to Active. BindScheduleButtons then re-enables the exports and, if
		/// an archive had been marked running, redirects to reload the page.
		/// </summary>
		protected void btResetAccountState_OnClick(object sender, EventArgs e)
		{
			var account = ES.Services.ExchangeServer.GetAccount(PanelRequest.ItemID, PanelRequest.AccountID);
			ES.Services.ExchangeServer.UpdateAccountStatus(account.UserPrincipalName, ExchangeAccountStatus.Active);
			BindScheduleButtons();
			archivesUpdatePanel.Update();
		}
    }
}

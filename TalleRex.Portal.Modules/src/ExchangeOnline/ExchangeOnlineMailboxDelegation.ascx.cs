/*
 * Loads a mailbox's delegation settings into five account-list controls on the first request, and
 * on save sends both the delegates as first loaded and the lists' current contents to the helper.
 * Page_Load fetches the data once through ExchangeOnlineHelper. It fills each control's selectable
 * items from the mailbox table via Convert, preselects the existing delegates, and writes the
 * original lists to ViewState. Save reads those ViewState keys back, so it depends on Page_Load
 * having run on the initial request for the same page. Save failures are shown in messageBox
 * instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.Portal.ExchangeOnline
{
	public partial class ExchangeOnlineMailboxDelegation: TalleRex.Portal.ExchangeOnline.UserControls.Tools.ExchangeOnlineModuleBase
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Postbacks skip reloading, so the user's edits in the lists and the ViewState
			// snapshot of the loaded delegates are not overwritten.
			if (IsPostBack)
				return;

			string accountName = PanelRequest.Name;
			int itemId = PanelRequest.ItemID;

			var helper = new ExchangeOnlineHelper(this);
			var resultData = helper.GetMailboxDelegation(itemId, accountName);

			// Save casts these entries back to List<string>, so each key must be stored here as a
			// List<string>.
			ViewState["FullAccessUsers"] = resultData.FullAccessUsers.Select(item => item.User).ToList();
			ViewState["SendAsUsers"] = resultData.SendAsUsers.Select(item => item.Trustee).ToList();
			ViewState["SendOnBehalfUsers"] = resultData.SendOnBehalfUsers.Select(item => item.User).ToList();

			SendAsPermission.SetViewFilter(new Portal.ExchangeOnline.UserControls.Tools.Filters.DelegationViewFilter());
			SendOnBehalf.SetViewFilter(new Portal.ExchangeOnline.UserControls.Tools.Filters.DelegationViewFilter());
			FullAccess.SetViewFilter(new Portal.ExchangeOnline.UserControls.Tools.Filters.DelegationViewFilter());

			SendAsPermission.Items = Convert(resultData.Mailboxes);
			SendAsPermission.SetItems(resultData.SendAsUsers.Select(x =>
			{
				return new Providers.Base.ExchangeOnlineServices.ExchangeOnlineAccount
				{
					Id                   = x.Trustee,
					DisplayName          = resultData.Mailboxes.FirstOrDefault(z => z.PrimaryEmailAddress == x.Trustee)?.DisplayName ?? x.Trustee,
					PrimaryEmailAddress  = x.Trustee
				};
			}).ToList());

			SendOnBehalf.Items = Convert(resultData.Mailboxes);
			// Send On Behalf users are matched on the mailbox Name rather than its address. An
			// unmatched user falls back to the raw user string for both the display name and the
			// address, and Id always stays the raw value.
			SendOnBehalf.SetItems(resultData.SendOnBehalfUsers.Select(x =>
			{
				return new Providers.Base.ExchangeOnlineServices.ExchangeOnlineAccount
				{
					Id                   = x.User,
					DisplayName          = resultData.Mailboxes.FirstOrDefault(z => z.Name == x.User)?.DisplayName ?? x.User,
					PrimaryEmailAddress  = resultData.Mailboxes.FirstOrDefault(z => z.Name == x.User)?.PrimaryEmailAddress ?? x.User
				};
			}).ToList());

			FullAccess.Items = Convert(resultData.Mailboxes);
			FullAccess.SetItems(resultData.FullAccessUsers.Select(x =>
			{
				return new Providers.Base.ExchangeOnlineServices.ExchangeOnlineAccount
				{
					Id                   = x.User,
					DisplayName          = resultData.Mailboxes.FirstOrDefault(z => z.PrimaryEmailAddress == x.User)?.DisplayName ?? x.User,
					PrimaryEmailAddress  = x.User
				};
			}).ToList());

			CalendarAccess.Items = Convert(resultData.Mailboxes);
			// Calendar delegates are matched on DisplayName, and an unmatched entry gets a null
			// PrimaryEmailAddress because there is no fallback. The granted rights travel in
			// PublicFolderPermission.
			CalendarAccess.SetAccounts(resultData.CalendarAccessUsers.Select(x =>
			{
				return new Providers.Base.ExchangeOnlineServices.ExchangeOnlineAccount
				{
					Id                   = x.User,
					DisplayName          = resultData.Mailboxes.FirstOrDefault(z => z.DisplayName == x.User)?.DisplayName ?? x.User,
					PrimaryEmailAddress  = resultData.Mailboxes.FirstOrDefault(z => z.DisplayName == x.User)?.PrimaryEmailAddress,
					PublicFolderPermission = x.AccessRights
				};
			}).ToArray());

			// The original calendar list is stored as resolved primary addresses, not raw user
			// values, so a delegate with no matching mailbox becomes a null entry.
			ViewState["CalendarAccessUsers"] = resultData.CalendarAccessUsers.Select(x => resultData.Mailboxes.FirstOrDefault(z => z.DisplayName == x.User)?.PrimaryEmailAddress).ToList();

			ContactsAccess.Items = Convert(resultData.Mailboxes);
			ContactsAccess.SetAccounts(resultData.ContactsAccessUsers.Select(x =>
			{
				return new Providers.Base.ExchangeOnlineServices.ExchangeOnlineAccount
				{
					Id                   = x.User,
					DisplayName          = resultData.Mailboxes.FirstOrDefault(z => z.DisplayName == x.User)?.DisplayName ?? x.User,
					PrimaryEmailAddress  = resultData.Mailboxes.FirstOrDefault(z => z.DisplayName == x.User)?.PrimaryEmailAddress,
					PublicFolderPermission = x.AccessRights
				};
			}).ToArray());
			// Stored the same way as the calendar list, with null for any contact delegate that
			// has no matching mailbox.
			ViewState["ContactsAccessUsers"] = resultData.ContactsAccessUsers.Select(x => resultData.Mailboxes.FirstOrDefault(z => z.DisplayName == x.User)?.PrimaryEmailAddress).ToList();

			var account = ES.Services.ExchangeOnline.GetAccount(itemId, accountName);
			litDisplayName.Text = account.DisplayName;
		}

		/// <summary>
		/// Returns true only when SaveMailboxDelegation completes without throwing; any exception
		/// is reported through messageBox and yields false.
		/// </summary>
		protected override bool Save()
		{
			bool success = false;
			try
			{
				string accountName = PanelRequest.Name;
				int itemId = PanelRequest.ItemID;

				var helper = new ExchangeOnlineHelper(this);

				var request = new Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxDelegationUpdate
				{
					FullAccessUsers = ((List<string>)ViewState["FullAccessUsers"]).Select(item => new Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxFullAccessItem { User = item }).ToList(),
					NewFullAccessUsers = FullAccess.GetItems(Portal.UserControls.SelectedState.All).Select(item => new Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxFullAccessItem { User = item.Id }).ToList(),
					SendAsUsers = ((List<string>)ViewState["SendAsUsers"]).Select(item => new Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxSendAsItem { Trustee = item }).ToList(),
					NewSendAsUsers = SendAsPermission.GetItems(Portal.UserControls.SelectedState.All).Select(item => new Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxSendAsItem { Trustee = item.Id }).ToList(),
					SendOnBehalfUsers = ((List<string>)ViewState["SendOnBehalfUsers"]).Select(item => new Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxSendOnBehalfItem { User = item }).ToList(),
					NewSendOnBehalfUsers = SendOnBehalf.GetItems(Portal.UserControls.SelectedState.All).Select(item => new Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxSendOnBehalfItem { User = item.Id }).ToList(),
					CalendarAccessUsers = ((List<string>)ViewState["CalendarAccessUsers"]).Select(item => new Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxFolderAccessItem { User = item }).ToList(),
					NewCalendarAccessUsers = CalendarAccess.GetAccounts().Select(item => new Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxFolderAccessItem { User = item.Id, AccessRights = item.PublicFolderPermission }).ToList(),
					ContactsAccessUsers = ((List<string>)ViewState["ContactsAccessUsers"]).Select(item => new Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxFolderAccessItem { User = item }).ToList(),
					NewContactsAccessUsers = ContactsAccess.GetAccounts().Select(item => new Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxFolderAccessItem { User = item.Id, AccessRights = item.PublicFolderPermission }).ToList()
				};

				helper.SaveMailboxDelegation(itemId, accountName, request);
				messageBox.ShowSuccessMessage("EO_MAILBOX_DELEGATION");
				success = true;
			}
			catch (System.Exception ex)
			{
				success = false;
				// This also catches failures from building the request itself, such as a null
				// ViewState list reaching Select.
				messageBox.ShowErrorMessage("EO_MAILBOX_DELEGATION", ex);
			}

			return success;

		}

		/// <summary>
		/// Builds each account with both Id and PrimaryEmailAddress set to the mailbox's primary
		/// address, so a selection from these items is saved by address. ToList materialises the
		/// result, so the controls can enumerate it more than once.
		/// </summary>
		private IEnumerable<Providers.Base.ExchangeOnlineServices.ExchangeOnlineAccount> Convert(IEnumerable<Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxTableItem> items)
		{
			return items.Select(x =>
			{
				return new Providers.Base.ExchangeOnlineServices.ExchangeOnlineAccount
				{
					Id                   = x.PrimaryEmailAddress,
					DisplayName          = x.DisplayName,
					PrimaryEmailAddress  = x.PrimaryEmailAddress
				};
			}).ToList();
		}
	}
}

/*
 * Renders a ListBox of Exchange accounts for a hosted organization, styled in the browser by the
 * chosen jQuery plugin, and returns the picked entries as ExchangeAccount objects. BindAccounts
 * builds the list from the enabled account-type flags or from CacheItems, sorts it, and turns each
 * account into a ListItem whose attributes carry the account's fields. ListItem attributes are not
 * kept by the list's own view state, so SetDDListCollection saves them under "ddItems" and
 * GetDDListCollection puts them back by index on each request. That is why Page_Load restores them
 * before anything reads the items. GetAccounts rebuilds accounts from those attributes and, by
 * default, clears the selection afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Providers;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
	public partial class AccountListSelectorField : UserControl
	{
		/// <summary>
		/// ViewState key under which the Direction value is stored.
		/// </summary>
		public const string DirectionString = "DirectionString";

		#region Properties
		/// <summary>
		/// The fixed keys mean that several instances on one page include each script only once.
		/// </summary>
		private void RegisterStatusScript()
		{
			Page.ClientScript.RegisterClientScriptInclude("chosen", ResolveUrl("~/Scripts/chosen.jquery.min.js"));
			Page.ClientScript.RegisterClientScriptInclude("chosenHelper", ResolveUrl("~/Scripts/ChosenHelper.js"));
		}

		/// <summary>
		/// Returns the first selected account, or null when nothing is selected. Reading it goes
		/// through GetAccounts, so with AutoResetSelection on it also clears the selection.
		/// </summary>
		public ExchangeAccount SelectedItem
		{
			get { return GetAccounts().FirstOrDefault(); }
		}

		/// <summary>
		/// Each read clears the selection when AutoResetSelection is true, so a second read in the
		/// same request returns an empty list.
		/// </summary>
		public List<ExchangeAccount> SelectedItems
		{
			get { return GetAccounts(); }
		}

		/// <summary>
		/// Defaults to Single when never set. Single mode also makes GetDDLisItems put a blank
		/// entry first.
		/// </summary>
		public ListSelectionMode SelectionMode
		{
			get { 
				object obj = ViewState["SelectionMode"];
				return (obj == null) ? ListSelectionMode.Single : (ListSelectionMode)obj;
			}
			set { ViewState["SelectionMode"] = value; }
		}

		/// <summary>
		/// When true, BindAccounts leaves room and equipment mailboxes out even if MailboxesEnabled
		/// is on.
		/// </summary>
		public bool EnableMailboxOnly
		{
			get { return ViewState["EnableMailboxOnly"] == null ? false : (bool)ViewState["EnableMailboxOnly"]; }
			set { ViewState["EnableMailboxOnly"] = value; }
		}

		public bool MailboxesEnabled
		{
			get { return ViewState["MailboxesEnabled"] == null ? false : (bool)ViewState["MailboxesEnabled"]; }
			set { ViewState["MailboxesEnabled"] = value; }
		}

		public bool ContactsEnabled
		{
			get { return ViewState["ContactsEnabled"] == null ? false : (bool)ViewState["ContactsEnabled"]; }
			set { ViewState["ContactsEnabled"] = value; }
		}

		public bool DistributionListsEnabled
		{
			get { return ViewState["DistributionListsEnabled"] == null ? false : (bool)ViewState["DistributionListsEnabled"]; }
			set { ViewState["DistributionListsEnabled"] = value; }
		}

		public bool OnlineDistributionListsEnabled
		{
			// Stored under a key that differs from the property name. An unset or non-bool value
			// reads as false.
			get { return ViewState["DistributionListsOnlineEnabled"] as bool? ?? false; }
			set { ViewState["DistributionListsOnlineEnabled"] = value; }
		}

		public bool SecurityGroupsEnabled
		{
			get { return ViewState["SecurityGroupsEnabled"] == null ? false : (bool)ViewState["SecurityGroupsEnabled"]; }
			set { ViewState["SecurityGroupsEnabled"] = value; }
		}

		public bool SharedMailboxEnabled
		{
			get { return ViewState["SharedMailboxEnabled"] == null ? false : (bool)ViewState["SharedMailboxEnabled"]; }
			set { ViewState["SharedMailboxEnabled"] = value; }
		}

		public bool PublicFolderEnabled
		{
			get { return ViewState["PublicFolderEnabled"] == null ? false : (bool)ViewState["PublicFolderEnabled"]; }
			set { ViewState["PublicFolderEnabled"] = value; }
		}

		public int Width
		{
			// Defaults to 200 and is applied to the ListBox in Page_Load as a pixel width.
			get { object obj = ViewState["Width"]; return (obj == null) ? 200 : (int)obj; }
			set { ViewState["Width"] = value; }
		}

		public bool AutoResetSelection
		{
			// Defaults to true, in which case GetAccounts deselects every item after reading them.
			get { object obj = ViewState["AutoResetSelection"]; return (obj == null) ? true : (bool)obj; }
			set { ViewState["AutoResetSelection"] = value; }
		}

		public bool DefaultSecurityGroupsEnabled
		{
			get { return ViewState["DefaultSecurityGroupsEnabled"] == null ? false : (bool)ViewState["DefaultSecurityGroupsEnabled"]; }
			set { ViewState["DefaultSecurityGroupsEnabled"] = value; }
		}



		/// <summary>
		/// Account id of the current request. When it is positive, BindAccounts drops the account
		/// with this id from the list.
		/// </summary>
		public int ExcludeAccountId
		{
			get { return PanelRequest.AccountID; }
		}

		public List<ExchangeAccount> CacheItems
		{
			// When set, BindAccounts uses this list instead of querying the service, and the type
			// flags no longer filter it.
			get { object obj = ViewState["CacheItems"]; return (obj == null) ? null : (List<ExchangeAccount>)obj; }
			set { ViewState["CacheItems"] = value; }
		}
		#endregion
		
		/// <summary>
		/// Attributes are restored first on every request so that later handlers and GetAccounts
		/// can see them. Binding and preselection happen only on the first load; after that the
		/// items come back from view state.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			RegisterStatusScript();

			GetDDListCollection();

			ddlAccount.SelectionMode = SelectionMode;
			ddlAccount.Width = Width;
			
			if (!IsPostBack)
			{
				BindAccounts();
				if (PreSelectedItem != null) SetSelectedItem(PreSelectedItem);
			}
		}

		/// <summary>
		/// Applied only on the first load, from Page_Load.
		/// </summary>
		public ExchangeAccount PreSelectedItem { get; set; }

		/// <summary>
		/// Selects the first item whose value equals the account name; an unknown name changes
		/// nothing. The items are then re-added and their attributes saved again, so the ViewState
		/// copy stays aligned by index.
		/// </summary>
		public void SetSelectedItem(ExchangeAccount item)
		{
			if (item == null)
				return;

			var items = GetDDListCollection();
			foreach (ListItem ddlItem in items)
			{
				if (ddlItem.Value == item.AccountName)
				{
					ddlItem.Selected = true;
					break;
				}
			}

			ddlAccount.Items.Clear();
			ddlAccount.Items.AddRange(items);
			SetDDListCollection(items);

		}

		/// <summary>
		/// Does nothing unless SelectionMode is Multiple. Each account is then selected in turn
		/// through SetSelectedItem.
		/// </summary>
		public void SetSelectedItems(ExchangeAccount[] items)
		{
			if (SelectionMode == ListSelectionMode.Multiple)
			{
				foreach (ExchangeAccount item in items)
				{
					SetSelectedItem(item);
				}
			}
		}

		/// <summary>
		/// With isOnlySelected false, every item is returned. Items with an empty value, such as
		/// the blank Single-mode entry, are skipped. An empty AccountId attribute gives -1, and a
		/// missing DisplayName or PrimaryEmailAddress gives an empty string.
		/// </summary>
		public List<ExchangeAccount> GetAccounts(bool isOnlySelected = true)
		{
			var result = new List<ExchangeAccount>();

			foreach (ListItem ddlItem in GetDDListCollection())
			{
				if (ddlItem.Selected || !isOnlySelected)
				{
					if (!string.IsNullOrEmpty(ddlItem.Value))
					{
						result.Add(new ExchangeAccount
						{
							AccountId = string.IsNullOrEmpty(ddlItem.Attributes["AccountId"]) ? -1 : Convert.ToInt32(ddlItem.Attributes["AccountId"]),
							AccountName = ddlItem.Value,
							DisplayName = string.IsNullOrEmpty(ddlItem.Attributes["DisplayName"]) ? string.Empty : ddlItem.Attributes["DisplayName"],
							AccountType = (ExchangeAccountType)Enum.Parse(typeof(ExchangeAccountType), ddlItem.Attributes["ExchangeAccountType"]),
							PrimaryEmailAddress = string.IsNullOrEmpty(ddlItem.Attributes["PrimaryEmailAddress"]) ? string.Empty : ddlItem.Attributes["PrimaryEmailAddress"]
						});
					}
				}
			}

			if (AutoResetSelection) ResetDDList();

			return result;
		}

		private void ResetDDList()
		{
			foreach (var item in ddlAccount.Items)
			{
				((ListItem) item).Selected = false;
			}
		}

		/// <summary>
		/// The names are kept in ViewState so that later rebinds through GetDDLisItems disable them
		/// again. BindDisabledAccounts marks the current items now.
		/// </summary>
		public void SetDisabledAccounts(ExchangeAccount[] accounts)
		{
			ViewState["DisabledAccounts"] = accounts.Select(a => a.AccountName).ToArray();
			BindDisabledAccounts(accounts);
		}

		public string[] GetDisabledAccounts()
		{
			object obj = ViewState["DisabledAccounts"];
			return (obj == null) ? new string[] { } : (string[])obj;
		}

		/// <summary>
		/// Collects the allowed account types from the flags. For example, with MailboxesEnabled on
		/// and EnableMailboxOnly off, the search includes Mailbox, RoomMailbox and
		/// EquipmentMailbox.
		/// </summary>
		public void BindAccounts()
		{
			var accountTypes = new List<ExchangeAccountType>();

			if (MailboxesEnabled)
				accountTypes.Add(ExchangeAccountType.Mailbox);

			if (ContactsEnabled)
				accountTypes.Add(ExchangeAccountType.Contact);

			if (DistributionListsEnabled)
				accountTypes.Add(ExchangeAccountType.DistributionList);

			if (MailboxesEnabled && !EnableMailboxOnly)
				accountTypes.Add(ExchangeAccountType.RoomMailbox);

			if (MailboxesEnabled && !EnableMailboxOnly)
				accountTypes.Add(ExchangeAccountType.EquipmentMailbox);

			if (SecurityGroupsEnabled)
				accountTypes.Add(ExchangeAccountType.SecurityGroup);

			if (SharedMailboxEnabled)
				accountTypes.Add(ExchangeAccountType.SharedMailbox);

			if (DefaultSecurityGroupsEnabled)
				accountTypes.Add(ExchangeAccountType.DefaultSecurityGroup);

			if (PublicFolderEnabled)
				accountTypes.Add(ExchangeAccountType.PublicFolder);

			// The type list only shapes the service search; cached items are used as they are.
			ExchangeAccount[] accounts = (CacheItems != null) ? CacheItems.ToArray() : ES.Services.ExchangeServer.SearchAccountsByTypes(PanelRequest.ItemID, accountTypes.ToArray(), string.Empty, string.Empty, string.Empty);

			// Online distribution groups are fetched as one page of up to int.MaxValue rows. Union
			// then drops duplicates according to ExchangeAccount's equality.
			if (OnlineDistributionListsEnabled)
			{
				var onlineDL = ES.Services.ExchangeOnline.GetExchangeOnlineDistributionGroups(PanelRequest.ItemID, null, null, null, 0, int.MaxValue).Items
					.Select(d => new ExchangeAccount
					{
						DisplayName = d.DisplayName,
						AccountName = d.Name,
						AccountType = ExchangeAccountType.DistributionListOnline,
						PrimaryEmailAddress = d.EmailAddress
					});
				accounts = accounts.Union(onlineDL).ToArray();
			}

			// Accounts whose names match a currently selected item are left out. This calls
			// GetAccounts, which also clears the selection when AutoResetSelection is true.
			if (SecurityGroupsEnabled)
			{
				accounts =
					accounts.Where(
						x =>
							!GetAccounts().Select(it => it.AccountName).Contains(x.AccountName))
						.ToArray();
			}

			if (ExcludeAccountId > 0)
			{
				var accountsTemp = new List<ExchangeAccount>();

				foreach (ExchangeAccount accItem in accounts)
				{
					if (accItem.AccountId != ExcludeAccountId)
						accountsTemp.Add(accItem);
				}

				accounts = accountsTemp.ToArray();
			}

			// Sorted ascending by display name followed by email, then reversed when Direction is
			// Descending.
			ExchangeAccount[] sortedAccounts = accounts.ToArray();
			Array.Sort(sortedAccounts, CompareAccount);

			if (Direction == SortDirection.Descending)
				Array.Reverse(sortedAccounts);

			// Rebinds the list and saves the new attributes, replacing the earlier ddItems entry.
			ListItem[] items = GetDDLisItems(sortedAccounts);
			ddlAccount.Items.Clear();
			ddlAccount.Items.AddRange(items);
			SetDDListCollection(items);
		}

		/// <summary>
		/// Relies on the list holding the same items, in the same order, as when ddItems was saved:
		/// entry i supplies the [key, value] pairs for item i.
		/// </summary>
		private ListItem[] GetDDListCollection()
		{
			object[] items = (object[])ViewState["ddItems"];

			//if we have a collection store in viewstate, fill it back to the ddl
			if (items != null)
			{
				int i = 0;
				foreach (ListItem ddlItem in ddlAccount.Items)
				{
					foreach (string[] ddlAttrItem in (string[][])items[i++])
					{
						ddlItem.Attributes[ddlAttrItem[0]] = ddlAttrItem[1];
					}
				}
			}

			//create the correct list collection,. so we can easy use ior return it
			return ddlAccount.Items.Cast<ListItem>().ToArray();
		}

		/// <summary>
		/// Null leaves the list unchanged. Matching items get the disabled attribute and all others
		/// lose it, so each call replaces the earlier set on the current items.
		/// </summary>
		private void BindDisabledAccounts(ExchangeAccount[] accounts)
		{
			if (accounts == null)
				return;

			ListItem[] items = GetDDListCollection();
			
			foreach (ListItem item in items)
			{
				if (accounts.Any(a => string.Equals(a.AccountName, item.Value)))
				{
					item.Attributes.Add("disabled", "disabled");
				}
				else
				{
					item.Attributes.Remove("disabled");
				}
			}

			SetDDListCollection(items);
		}

		/// <summary>
		/// Compares display name and email joined together, so two accounts both named Sales are
		/// ordered by their email addresses.
		/// </summary>
		protected static int CompareAccount(ExchangeAccount account1, ExchangeAccount account2)
		{
			return string.Compare(account1.DisplayName + account1.PrimaryEmailAddress, account2.DisplayName + account2.PrimaryEmailAddress);
		}

		/// <summary>
		/// The text is the display name followed by a space and, when present, the user principal
		/// name in brackets. Without a principal name the text keeps a trailing space.
		/// </summary>
		private ListItem[] GetDDLisItems(ExchangeAccount[] accounts)
		{
			List<ListItem> items = new List<ListItem>();

			if (SelectionMode == ListSelectionMode.Single)
				items.Add(new ListItem());

			string[] disabledItems = GetDisabledAccounts();

			foreach (ExchangeAccount account in accounts)
			{
				var item = new ListItem
				{
					Text = account.DisplayName + " " + (string.IsNullOrEmpty(account.UserPrincipalName) ? string.Empty : "(" + account.UserPrincipalName + ")"),
					Value = account.AccountName,
				};

				// The color "FFFFFF" gets only the indent. Any other color adds a marker image
				// from the ColorMarker endpoint, passing the color as colorHex.
				if (account.Color == "FFFFFF")
				{
					item.Attributes.Add("style", "margin-left: 10px;");
				}
				else
				{
					item.Attributes.Add("style", "margin-left: 10px; background-image: url('/api/ColorMarker?colorHex=" + account.Color + "'); background-repeat: no-repeat; background-position: left center;");
				}
				
				// These attribute names are what GetAccounts reads back, so they must stay in step
				// with it.
				item.Attributes.Add("ExchangeAccountType", account.AccountType.ToString());
				item.Attributes.Add("AccountName", account.AccountName);
				item.Attributes.Add("DisplayName", account.DisplayName);
				item.Attributes.Add("AccountId", account.AccountId.ToString());
				item.Attributes.Add("PrimaryEmailAddress", account.PrimaryEmailAddress);
				item.Attributes.Add("data-category", Utils.GetEnumDescription(account.AccountType));


				// Names stored by SetDisabledAccounts stay disabled across rebinds.
				if (disabledItems.Contains(account.AccountName))
					item.Attributes.Add("disabled", "disabled");

				items.Add(item);
			}

			return items.ToArray();
		}

		/// <summary>
		/// Copies each posted Selected flag onto the attribute-restored item at the same index,
		/// then saves the attributes again.
		/// </summary>
		protected void ddlAccount_SelectedIndexChanged(object sender, EventArgs e)
		{
		   var ddItems=((ListBox)sender).Items.Cast<ListItem>().ToArray();
		   var ddItemsP = GetDDListCollection();

			for (int i = 0; i < ddItems.Length; i++)
			{
				ddItemsP[i].Selected=ddItems[i].Selected;
			}

			SetDDListCollection(ddItemsP);
		}

		/// <summary>
		/// Each item becomes an array of [key, value] string pairs. These arrays are stored in item
		/// order, which is what GetDDListCollection expects.
		/// </summary>
		private void SetDDListCollection(ListItem[] items)
		{
			object[] list = new object[items.Length];

			int x = 0;
			foreach (ListItem ddlItem in items)
			{
				//Get Attributes as string arrays
				int k = 0;
				var att = new string[ddlItem.Attributes.Count][];

				foreach (var key in ddlItem.Attributes.Keys)
				{
					att[k++] = new[] { key.ToString(), ddlItem.Attributes[key.ToString()] };
				}

				//Add Attributes object to collection holder
				list[x++] = att;
			}

			//save collectionHolder to viewState
			ViewState["ddItems"] = list;
		}

		/// <summary>
		/// Defaults to Ascending when nothing is stored.
		/// </summary>
		private SortDirection Direction
		{
			get
			{
				if (ViewState[DirectionString] != null)
					return (SortDirection)ViewState[DirectionString];

				return SortDirection.Ascending;
			}
			set
			{
				ViewState[DirectionString] = value;
			}
		}
	}
}

/*
 * Shows a ListBox for picking Exchange Online recipients and turns the picked rows back into
 * ExchangeOnlineAccount objects. On the first request BindAccounts gathers mailboxes, security
 * groups, public folders, distribution lists, contacts and ExtraItems according to the enable
 * flags. It sorts them and builds one ListItem per account, with the account fields stored as HTML
 * attributes. ASP.NET does not keep ListItem attributes in the list's view state, so
 * SetDDListCollection saves them under ViewState["ddItems"] and GetDDListCollection puts them back
 * by position on every load. For that reason, each method that replaces the items saves them
 * straight after. GetAccounts rebuilds accounts from the restored attributes, and filtering,
 * preselection and disabling all work on those same restored items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

using TalleRex.Portal.Common.UserControls;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools.Filters;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ExchangeOnline.UserControls
{
	public class ExchangeOnlineAccountSelector : UserControl
	{
		/// <summary>
		/// ViewState key that holds the sort direction read by Direction.
		/// </summary>
		public const string DirectionString = "DirectionString";
		protected UpdatePanel MainUpdatePanel;
		protected ListBox ddlAccount;
		protected RequiredFieldValidator reqValidator;

		#region Properties
		/// <summary>
		/// Null when no row is selected. Because it goes through GetAccounts, it also clears the
		/// selection when AutoResetSelection is set.
		/// </summary>
		public ExchangeOnlineAccount SelectedItem
		{
			get { return GetAccounts(true).FirstOrDefault(); }
		}

		public List<ExchangeOnlineAccount> SelectedItems
		{
			get { return GetAccounts(true); }
		}

		/// <summary>
		/// Defaults to Single. Page_Load copies it onto the ListBox on every request, and in Single
		/// mode GetDDLisItems adds a blank first row.
		/// </summary>
		public ListSelectionMode SelectionMode
		{
			get
			{
				object b = ViewState["SelectionMode"];
                return (b == null) ? System.Web.UI.WebControls.ListSelectionMode.Single : ((ListSelectionMode)b);
			}
			set { ViewState["SelectionMode"] = value; }
		}

		/// <summary>
		/// All the enable flags default to false, so with none set the list holds only ExtraItems,
		/// plus the blank row in Single mode.
		/// </summary>
		public bool MailboxesEnabled
		{
			get
			{
				object b = ViewState["MailboxesEnabled"];
				return (b == null) ? false : (bool)b;
			}
			set { ViewState["MailboxesEnabled"] = value; }
		}

		public bool PublicFoldersEnabled
		{
			get
			{
				object b = ViewState["PublicFoldersEnabled"];
				return (b == null) ? false : (bool)b;
			}
			set { ViewState["PublicFoldersEnabled"] = value; }
		}

		public bool DistributionListsEnabled
		{
			get
			{
				object b = ViewState["DistributionListsEnabled"];
				return (b == null) ? false : (bool)b;
			}
			set { ViewState["DistributionListsEnabled"] = value; }
		}

		public bool ContactsEnabled
		{
			get
			{
				object b = ViewState["ContactsEnabled"];
				return (b == null) ? false : (bool)b;
			}
			set { ViewState["ContactsEnabled"] = value; }
		}

		public bool SecurityGroupsEnabled
		{
			get
			{
				return (ViewState["SecurityGroupsEnabled"] == null) ? false : (bool)ViewState["SecurityGroupsEnabled"];
			}

			set
			{
				ViewState["SecurityGroupsEnabled"] = value;
			}
		}

		public bool DefaultSecurityGroupsEnabled
		{
			get
			{
				return (ViewState["DefaultSecurityGroupsEnabled"] == null) ? false : (bool)ViewState["DefaultSecurityGroupsEnabled"];
			}

			set
			{
				ViewState["DefaultSecurityGroupsEnabled"] = value;
			}
		}

        /// <summary>
        /// Write-only. Setting any group also turns the required-field validator on.
        /// </summary>
        public string ValidationGroup
        {
            set
            {
                this.reqValidator.ValidationGroup = value;
                this.reqValidator.Enabled = true;
            }
        }

		/// <summary>
		/// Never returns null. BindAccounts stamps every entry with the Contact group type before
		/// listing it.
		/// </summary>
		public List<ExchangeOnlineAccount> ExtraItems
		{
			get
			{
				object eoa = ViewState["ExchangeOnlineAccount"];
				return (eoa == null) ? new List<ExchangeOnlineAccount>() : (List<ExchangeOnlineAccount>)eoa;
			}
			set { ViewState["ExchangeOnlineAccount"] = value; }
		}

		/// <summary>
		/// When set, mailboxes, distribution lists and contacts are taken from this list by group
		/// type instead of being fetched. Security groups and public folders are still fetched
		/// either way.
		/// </summary>
		public List<ExchangeOnlineAccount> CacheItems
		{
			get
			{
				object eoa = ViewState["CacheItems"];
				return (eoa == null) ? null : (List<ExchangeOnlineAccount>)eoa;
			}
			set { ViewState["CacheItems"] = value; }
		}

		/// <summary>
		/// Defaults to 200. The int is converted to a pixel Unit when Page_Load assigns it to the
		/// ListBox.
		/// </summary>
		public int Width
		{
			get
			{
				object b = ViewState["Width"];
				return (b == null) ? 200 : (int)b;
			}
			set { ViewState["Width"] = value; }
		}

		public bool AutoResetSelection
		{
			get
			{
				object b = ViewState["AutoResetSelection"];
				return (b == null) ? false : (bool)b;
			}
			set { ViewState["AutoResetSelection"] = value; }
		}

		#endregion

		/// <summary>
		/// Reads every non-blank row, passes the rows through the filter and rebuilds the list from
		/// new ListItems. Earlier selections are therefore dropped, and in Single mode the blank
		/// row is added again.
		/// </summary>
		public void SetViewFilter(IViewFilter<ExchangeOnlineAccount> filter)
		{
			var items = GetAccounts(false);
			items = filter.Apply(items).ToList();
			var listItems = GetDDLisItems(items.ToArray());
			ddlAccount.Items.Clear();
			ddlAccount.Items.AddRange(listItems);
			SetDDListCollection(listItems);
		}

		/// <summary>
		/// The script is registered under the key "chosen", so registering it again on the same
		/// page adds no second include.
		/// </summary>
		private void RegisterStatusScript()
		{
			Page.ClientScript.RegisterClientScriptInclude("chosen", ResolveUrl("~/Scripts/chosen.jquery.min.js"));
		}
	
		/// <summary>
		/// Attributes must be restored before anything reads the items. Binding and preselecting
		/// ForwardingTo happen only on the first request; after that the items come back from view
		/// state.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			RegisterStatusScript();
			GetDDListCollection();
			ddlAccount.SelectionMode = SelectionMode;
			ddlAccount.Width = Width;

			if (!IsPostBack)
			{
				BindAccounts();

				if (ForwardingTo != null)
				{
					SetSelectedItem(ForwardingTo);
				}
			}
		}

        /// <summary>
        /// Only takes effect if it is set before Page_Load runs on the first request.
        /// </summary>
        public ExchangeOnlineAccount ForwardingTo { get; set; }
		
		#region ListItem
		/// <summary>
		/// Selects the first row whose Value equals the account's primary address and leaves other
		/// selections unchanged. Rows listed by Id, such as public folders with an empty address,
		/// cannot match. The same items are re-added and their attributes saved again.
		/// </summary>
		public void SetSelectedItem(ExchangeOnlineAccount item)
		{
			if (item == null) return;
			var listItems = GetDDListCollection();
            foreach (ListItem li in listItems)
            {
                if(li.Value == item.PrimaryEmailAddress )
				{
				li.Selected = true;
					break;
				}
            }
			ddlAccount.Items.Clear();
			ddlAccount.Items.AddRange(listItems);
			SetDDListCollection(listItems);
		}

		/// <summary>
		/// Each account is matched separately, so selecting several only makes sense in Multiple
		/// mode.
		/// </summary>
		public void SetSelectedItems(ExchangeOnlineAccount[] items)
		{
			foreach (var eoa in items)
				SetSelectedItem(eoa);
		}

		/// <summary>
		/// Rebuilds accounts from the restored row attributes, reading only selected rows unless
		/// isOnlySelected is false.
		/// </summary>
		public List<ExchangeOnlineAccount> GetAccounts(bool isOnlySelected = true)
        {
            List<ExchangeOnlineAccount> accounts = new List<ExchangeOnlineAccount>();
            foreach (ListItem li in GetDDListCollection())
            {
                if (li.Selected || !isOnlySelected)
                {
                    // Skips the blank row added in Single mode.
                    if (!String.IsNullOrEmpty(li.Value))
                    {
                        accounts.Add(new ExchangeOnlineAccount()
                        {
                            Id = String.IsNullOrEmpty(li.Attributes["EoId"]) ? String.Empty : li.Attributes["EoId"],
                            PrimaryEmailAddress = li.Value,
                            Type = (ExchangeOnlineRecipientType)Enum.Parse(typeof(ExchangeOnlineRecipientType), li.Attributes["Type"]),
                            WindowsEmailAddress = String.IsNullOrEmpty(li.Attributes["WindowsEmailAddress"]) ? String.Empty : li.Attributes["WindowsEmailAddress"],
                            DisplayName = String.IsNullOrEmpty(li.Attributes["DisplayName"]) ? String.Empty : li.Attributes["DisplayName"],
                            SelectorGroupType = (ExchangeOnlineAccountSelectorGroupType?)Enum.Parse(typeof(ExchangeOnlineAccountSelectorGroupType), li.Attributes["SelectorGroupType"])
                        });
                    }
                }
            }

            // Only the Selected flags on the live items are cleared. The accounts already
            // collected are returned unchanged.
            if (AutoResetSelection)
                ResetDDList();

            return accounts;
        }

        private void ResetDDList()
        {
            foreach (var item in ddlAccount.Items)
            {
                ((ListItem)item).Selected = false;
            }
        }

		/// <summary>
		/// Keeps the primary addresses so that later rebuilds in GetDDLisItems disable the same
		/// rows, then marks the rows that are listed now.
		/// </summary>
		public void SetDisabledAccounts(ExchangeOnlineAccount[] accounts)
		{
			ViewState["DisabledAccounts"] = accounts.Select(a => a.PrimaryEmailAddress).ToArray();
			BindDisabledAccounts(accounts);
		}

		public string[] GetDisabledAccounts()
		{
			object accs = ViewState["DisabledAccounts"];
			return (accs == null) ? new string[] { } : (string[])accs;
		}
		#endregion

		#region Data
		/// <summary>
		/// View-state caches for the service results, so later binds reuse them instead of fetching
		/// again.
		/// </summary>
		public List<ExchangeAccount> ExchangeOnlineMailboxes
		{
			get { return (List<ExchangeAccount>)ViewState["ExchangeOnlineMailboxes"]; }
			set { ViewState["ExchangeOnlineMailboxes"] = value; }
		}

		public ExchangeOnlineDistributionGroupTableItem[] ExchangeOnlineDistributionGroups
		{
			get { return (ExchangeOnlineDistributionGroupTableItem[])ViewState["ExchangeOnlineDistributionGroups"]; }
			set { ViewState["ExchangeOnlineDistributionGroups"] = value; }
		}

		public ExchangeOnlinePublicFolder[] ExchangeOnlinePublicFolders
		{
			get { return (ExchangeOnlinePublicFolder[])ViewState["ExchangeOnlinePublicFolders"]; }
			set { ViewState["ExchangeOnlinePublicFolders"] = value; }
		}
		#endregion

		/// <summary>
		/// Gathers accounts from each enabled source, sorts them (reversed when Direction is
		/// Descending), then replaces the ListBox items and saves their attributes.
		/// </summary>
		private void BindAccounts()
		{
			List<ExchangeOnlineAccount> accounts = new List<ExchangeOnlineAccount>();

			if (MailboxesEnabled)
			{
				if (CacheItems != null)
				{
					accounts.AddRange(CacheItems.Where(a => a.SelectorGroupType == ExchangeOnlineAccountSelectorGroupType.Mailbox));
				}
				else
				{
					// Id falls back to AccountName when there is no AzureObjectId.
					if (ExchangeOnlineMailboxes == null)
					ExchangeOnlineMailboxes = ES.Services.ExchangeOnline.GetExchangeOnlineAccounts(PanelRequest.ItemID, String.Empty).ToList();

					accounts.AddRange(ExchangeOnlineMailboxes.Select(x => new ExchangeOnlineAccount
					{
						Id = (String.IsNullOrEmpty(x.AzureObjectId)) ? x.AccountName : x.AzureObjectId,
						PrimaryEmailAddress = x.PrimaryEmailAddress,
						DisplayName = x.DisplayName,
						SelectorGroupType = ExchangeOnlineAccountSelectorGroupType.Mailbox
					}));
				}
			}

			// A single fetch serves both flags. With only DefaultSecurityGroupsEnabled set,
			// SecurityGroup rows are removed, and the reverse applies. Accounts of other types
			// stay in both cases.
			if (SecurityGroupsEnabled || DefaultSecurityGroupsEnabled)
			{
				var groups = ES.Services.Organizations.GetOrganizationSecurityGroupsPaged(PanelRequest.ItemID, String.Empty, String.Empty, String.Empty, 0, Int32.MaxValue, 0).PageItems;

                if (!SecurityGroupsEnabled)
				{
					groups = groups.Where(x => x.AccountType != ExchangeAccountType.SecurityGroup).ToArray();
				}

				if (!DefaultSecurityGroupsEnabled)
				{
					groups = groups.Where(x => x.AccountType != ExchangeAccountType.DefaultSecurityGroup).ToArray();
				}

				accounts.AddRange(groups.Select(x => new ExchangeOnlineAccount()
				{
					Id = x.AccountName.ToString(),
					PrimaryEmailAddress = x.PrimaryEmailAddress,
					DisplayName = x.DisplayName,
					SelectorGroupType = ExchangeOnlineAccountSelectorGroupType.SecurityGroup
				}));
			}

			if (PublicFoldersEnabled)
			{
				// Only mail-enabled folders are kept. Their empty address makes GetDDLisItems use
				// MailRecipientGuid as the row Value.
				var res = ExchangeOnlinePublicFolders ?? (ExchangeOnlinePublicFolders = ES.Services.ExchangeOnline.GetExchangeOnlinePublicFolders(PanelRequest.ItemID, String.Empty, String.Empty, String.Empty, 0, Int32.MaxValue).Items.Where(o => o.MailEnabled).ToArray());

				accounts.AddRange(res.Select(x => new ExchangeOnlineAccount
				{
					Id = x.MailRecipientGuid,
					PrimaryEmailAddress = String.Empty,
					DisplayName = x.Name,
					SelectorGroupType = ExchangeOnlineAccountSelectorGroupType.PublicFolder
				}));
			}

			if (DistributionListsEnabled)
			{
				if (CacheItems != null)
				{
					accounts.AddRange(CacheItems.Where(a => a.SelectorGroupType == ExchangeOnlineAccountSelectorGroupType.DistributionList));
				}
				else
				{
					var items = ExchangeOnlineDistributionGroups ?? (ExchangeOnlineDistributionGroups = ES.Services.ExchangeOnline.GetExchangeOnlineDistributionGroups(PanelRequest.ItemID, string.Empty, string.Empty, string.Empty, 0, int.MaxValue).Items.ToArray());
					accounts.AddRange(items.Select(x => new ExchangeOnlineAccount
					{
						Id = x.Name,
						PrimaryEmailAddress = x.EmailAddress,
						DisplayName = x.DisplayName,
						SelectorGroupType = ExchangeOnlineAccountSelectorGroupType.DistributionList
					}));
				}
			}
			
			if (ContactsEnabled)
			{
				if (CacheItems != null)
				{
					accounts.AddRange(CacheItems.Where(a => a.SelectorGroupType == ExchangeOnlineAccountSelectorGroupType.Contact));
				}
				else
				{
					// Contacts are not cached, so each bind without CacheItems fetches them again.
					var contacts = ES.Services.ExchangeOnline.GetMailContactsPaged(PanelRequest.ItemID, string.Empty, string.Empty, string.Empty, 0, Int32.MaxValue).Items.ToArray();
					foreach (var c in contacts)
					{
						c.SelectorGroupType = ExchangeOnlineAccountSelectorGroupType.Contact;
					}
					accounts.AddRange(contacts);
				}
			}

			if (ExtraItems != null && ExtraItems.Any())
			{
				foreach (var c in ExtraItems)
				{
					c.SelectorGroupType = ExchangeOnlineAccountSelectorGroupType.Contact;
				}
				accounts.AddRange(ExtraItems);
			}
			var eoaccounts = accounts.ToArray();

			// Ascending by DisplayName followed by the primary address, using CompareAccount.
			Array.Sort(eoaccounts, CompareAccount);

			if (Direction == SortDirection.Descending)
			{
				Array.Reverse(eoaccounts);
			}

			var items2 = GetDDLisItems(eoaccounts);
			ddlAccount.Items.Clear();
			ddlAccount.Items.AddRange(items2);
			SetDDListCollection(items2);
		}

		/// <summary>
		/// Pairs each current item with the saved attribute pairs by index. The item order must
		/// therefore match the most recent SetDDListCollection call. Returns the live ListItem
		/// objects.
		/// </summary>
		private ListItem[] GetDDListCollection()
		{
			object[] ld = (object[])ViewState["ddItems"];
			if (ld != null)
			{
				int i = 0;
				foreach (ListItem li in ddlAccount.Items)
				{
					foreach (string[] itemattr in (string[][])ld[i++])
					{
						li.Attributes[itemattr[0]] = itemattr[1];
					}
				}
			}
			return ddlAccount.Items.Cast<ListItem>().ToArray();
		}

		/// <summary>
		/// Sets or removes the disabled attribute on every row by comparing its Value with each
		/// account's primary address, then saves the attributes.
		/// </summary>
		private void BindDisabledAccounts(ExchangeOnlineAccount[] accounts)
		{
			if (accounts == null) { return; }
			var listItems = GetDDListCollection();
			foreach (var item in listItems)
			{
				if (accounts.Any(a => string.Equals(a.PrimaryEmailAddress, item.Value)))
				{
					item.Attributes.Add("disabled", "disabled");
				}
				else
				{
					item.Attributes.Remove("disabled");
				}
			}
			SetDDListCollection(listItems);
		}

		/// <summary>
		/// The two fields are joined into one key, for example "Ann"+"a@x" gives "Anna@x", which
		/// sorts after "Anna"+"" = "Anna". A null part adds nothing to the key.
		/// </summary>
		protected static int CompareAccount(ExchangeOnlineAccount account1, ExchangeOnlineAccount account2)
		{
			return String.Compare((account1.DisplayName + account1.PrimaryEmailAddress), (account2.DisplayName + account2.PrimaryEmailAddress));
		}

		private ListItem[] GetDDLisItems(ExchangeOnlineAccount[] accounts)
		{
			List<ListItem> items = new List<ListItem>();
			// This empty-valued row lets Single mode show no selection. GetAccounts ignores it.
			if (SelectionMode == ListSelectionMode.Single) items.Add(new ListItem());
			var accs = GetDisabledAccounts();
			foreach (ExchangeOnlineAccount account in accounts)
			{
				ListItem li = new ListItem()
				{
					Text = account.DisplayName + " " + (string.IsNullOrEmpty(account.PrimaryEmailAddress) ? string.Empty : "(" + account.PrimaryEmailAddress + ")"),
					Value = string.IsNullOrEmpty(account.PrimaryEmailAddress) ? account.Id : account.PrimaryEmailAddress
				};
                li.Attributes.Add("EoId", account.Id);
				li.Attributes.Add("Type", account.Type.ToString());
				li.Attributes.Add("DisplayName", account.DisplayName);
				li.Attributes.Add("WindowsEmailAddress", account.WindowsEmailAddress);
				// An account with no group type is recorded as ExtraAccount, both here and in the
				// data-category description.
				li.Attributes.Add("SelectorGroupType", (!account.SelectorGroupType.HasValue ? ExchangeOnlineAccountSelectorGroupType.ExtraAccount : account.SelectorGroupType).ToString());
				li.Attributes.Add("data-category", !account.SelectorGroupType.HasValue ? Utils.GetEnumDescription(ExchangeOnlineAccountSelectorGroupType.ExtraAccount) : Utils.GetEnumDescription(account.SelectorGroupType));
				// Disabled rows come from the addresses saved by SetDisabledAccounts.
				if (accs.Contains(account.PrimaryEmailAddress))
				{
					li.Attributes.Add("disabled", "disabled");
				}
				items.Add(li);
			}
			return items.ToArray();
		}

		/// <summary>
		/// Copies each posted row's Selected flag onto the restored row at the same index and saves
		/// the attributes again. Both collections must have the same length and order.
		/// </summary>
		protected void ddlAccount_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			var ddlSelectedItems = ((ListBox)sender).Items.Cast<ListItem>().ToArray();
			var listItems = GetDDListCollection();
			for (int i = 0; i < ddlSelectedItems.Length; i++)
			{
				listItems[i].Selected = ddlSelectedItems[i].Selected;
			}
			SetDDListCollection(listItems);
		}

		/// <summary>
		/// Stores each row's attributes as an array of key/value pairs, one array per row in item
		/// order, for GetDDListCollection to read back.
		/// </summary>
		private void SetDDListCollection(ListItem[] items)
		{
			object[] ld = new object[items.Length];
			int i = 0;
			foreach (ListItem li in items)
			{
				int j = 0;
				var lic = new string[li.Attributes.Count][];
				foreach (string key in li.Attributes.Keys)
				{
					lic[j++] = new string[] { key, li.Attributes[key] };
				}
				ld[i++] = lic;
			}
			ViewState["ddItems"] = ld;
		}

		
		/// <summary>
		/// Ascending unless a SortDirection is stored under DirectionString.
		/// </summary>
		private SortDirection Direction
		{
			get
			{
				return ((ViewState[DirectionString] != null) ?
					(SortDirection)ViewState[DirectionString]
					: System.Web.UI.WebControls.SortDirection.Ascending);
			}
			set
			{
				ViewState[DirectionString] = value;
			}
		}
	}
}

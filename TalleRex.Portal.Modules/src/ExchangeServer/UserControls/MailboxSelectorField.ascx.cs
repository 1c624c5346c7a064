/*
 * Shows Exchange accounts in a list box for single or multiple picking, and turns the selected
 * rows back into ExchangeAccount objects. On the first request Page_Load calls BindAccounts, which
 * fetches accounts with the enabled type flags, drops the current panel account, sorts them,
 * builds list items and stores their attributes. ListItem attributes are not kept in view state by
 * the ListBox itself, so SetDDListCollection saves them as key/value arrays under "ddItems" and
 * GetDDListCollection copies them back onto the items by position. Every reader of attributes
 * calls GetDDListCollection first, and every change to the items ends with SetDDListCollection.
 */
namespace TalleRex.Portal.ExchangeServer.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.		Linq;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using TalleRex.Providers.Base.HostedSolution;
	using TalleRex.Providers;

	public class MailboxSelectorField : System.Web.UI.UserControl
    {
        /// <summary>
        /// ViewState key under which the private Direction property keeps the sort order.
        /// </summary>
        public const string DirectionString = "DirectionString";

        protected global::System.Web.UI.UpdatePanel MainUpdatePanel;

        protected global::System.Web.UI.WebControls.ListBox ddlUsers;

        /// <summary>
        /// Like the settings below, this is stored in ViewState, so a value set on the first
        /// request still holds on postbacks; an unset key returns the default written in the
        /// getter.
        /// </summary>
        public bool DoPostBack
        {
            get
            {
                object obj = this.ViewState["DoPostBack"];
                return obj == null ? false : (bool)obj;
            }
            set
            {
                this.ViewState["DoPostBack"] = value;
            }
        }

        public ListSelectionMode SelectionMode
        {
            get
            {
                object obj = this.ViewState["SelectionMode"];
                return obj == null ? ListSelectionMode.Single : (ListSelectionMode)obj;
            }
            set
            {
                this.ViewState["SelectionMode"] = value;
            }
        }

        /// <summary>
        /// Applied to ddlUsers on every load; the int converts implicitly to a pixel Unit, so the
        /// default is 200 pixels.
        /// </summary>
        public int Width
        {
            get
            {
                object obj = this.ViewState["Width"];
                return obj == null ? 200 : (int)obj;
            }
            set
            {
                this.ViewState["Width"] = value;
            }
        }

        /// <summary>
        /// Defaults to true here, so each call to GetSelectedAccounts clears the list's selection
        /// after reading it.
        /// </summary>
        public bool AutoResetSelection
        {
            get
            {
                object obj = this.ViewState["AutoResetSelection"];
                return obj == null ? true : (bool)obj;
            }
            set
            {
                this.ViewState["AutoResetSelection"] = value;
            }
        }

        /// <summary>
        /// This flag and the next three are passed to SearchAccounts only in BindAccounts, so
        /// changing them after the first load has no effect until the list is bound again.
        /// </summary>
        public bool MailboxesEnabled
        {
            get { return this.ViewState["MailboxesEnabled"] != null ? (bool)this.ViewState["MailboxesEnabled"] : false; }
            set { this.ViewState["MailboxesEnabled"] = value; }
        }

        public bool SharedMailboxesEnabled
        {
            get { return this.ViewState["SharedMailboxesEnabled"] != null ? (bool)this.ViewState["SharedMailboxesEnabled"] : false; }
            set { this.ViewState["SharedMailboxesEnabled"] = value; }
        }

        public bool ContactsEnabled
        {
            get { return this.ViewState["ContactsEnabled"] != null ? (bool)this.ViewState["ContactsEnabled"] : false; }
            set { this.ViewState["ContactsEnabled"] = value; }
        }

        public bool DistributionListsEnabled
        {
            get { return this.ViewState["DistributionListsEnabled"] != null ? (bool)this.ViewState["DistributionListsEnabled"] : false; }
            set { this.ViewState["DistributionListsEnabled"] = value; }
        }

        public bool ShowOnlyMailboxes
        {
            get { return this.ViewState["ShowOnlyMailboxes"] != null ? (bool)this.ViewState["ShowOnlyMailboxes"] : false; }
            set { this.ViewState["ShowOnlyMailboxes"] = value; }
        }

        /// <summary>
        /// Read from the current panel request, not ViewState; BindAccounts drops the account with
        /// this id when it is above zero.
        /// </summary>
        public int ExcludeAccountId
        {
            get
            {
                return PanelRequest.AccountID;
            }
        }

        /// <summary>
        /// Each of these three properties calls GetSelectedAccounts, so with AutoResetSelection on,
        /// only the first read returns the selection and later reads get an empty result.
        /// </summary>
        public string AccountName
        {
            get
            {
                return GetSelectedAccounts().Select(item => item.AccountName).FirstOrDefault();
            }
        }

        public ExchangeAccount SelectedItem
        {
            get { return GetSelectedAccounts().FirstOrDefault(); }
        }

        public List<ExchangeAccount> SelectedItems
        {
            get
            {
                return this.GetSelectedAccounts();
            }
        }

        /// <summary>
        /// Matches on the item's Value, ignoring case, and selects only the first match without
        /// clearing other selections; a null item does nothing.
        /// </summary>
        public void SetSelectedItem(ExchangeAccount item)
        {
            if (item == null) { return; }

            var items = this.GetDDListCollection();
			foreach (var lItem in items)
			{
				if (lItem.Value?.ToLower() == item.AccountName?.ToLower())
				{
					lItem.Selected = true;
					break;
				}
			}

			// The items are put back into the list and their attributes saved again, so the stored
			// "ddItems" arrays stay aligned with the list by position.
			ddlUsers.Items.Clear();
            ddlUsers.Items.AddRange(items);
            this.SetDDListCollection(items);
        }

        /// <summary>
        /// In Single mode the call is ignored, so a caller wanting one selection must use
        /// SetSelectedItem.
        /// </summary>
        public void SetSelectedItems(ExchangeAccount[] items)
        {
            if (this.SelectionMode == ListSelectionMode.Multiple)
            {
                foreach (ExchangeAccount item in items)
                {
                    this.SetSelectedItem(item);
                }
            }
        }

		/// <summary>
		/// Runs on every request, including postbacks.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
        {
			RegisterStatusScript();

			// Called for its side effect: it copies the saved attributes back onto the posted
			// items before any handler reads them.
			var items = GetDDListCollection();
            ddlUsers.SelectionMode = SelectionMode;
            ddlUsers.Width = Width;

            // Accounts are loaded only on the first request; postbacks rebuild the items from view
            // state.
            if (!IsPostBack)
            {
				BindAccounts();
            }
        }

		private void RegisterStatusScript()
		{
			Page.ClientScript.RegisterClientScriptInclude("chosen", this.ResolveUrl("~/Scripts/chosen.jquery.min.js"));
		}

		/// <summary>
		/// Stores the names first so that GetDDLisItems marks these accounts on a later rebind,
		/// then marks the items that are already in the list.
		/// </summary>
		public void SetDisabledAccounts(ExchangeAccount[] accounts)
        {
            this.ViewState["DisabledAccounts"] = accounts.Select(a => a.AccountName).ToArray();
            BindDisabledAccounts(accounts);
        }

        public string[] GetDisabledAccounts()
        {
            var disabledAccounts = this.ViewState["DisabledAccounts"];
            return disabledAccounts == null ? new string[] { } : (string[])disabledAccounts;
        }

        /// <summary>
        /// Copies each posted selected flag onto the item at the same index, then saves attributes;
        /// this depends on both lists having the same order.
        /// </summary>
        protected void ddlUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Preserve items selection on server post back
            var oldItems = ((ListBox)sender).Items.Cast<ListItem>().ToArray();
            var items = this.GetDDListCollection();
            for(int i = 0; i < oldItems.Length; i++)
            {
                items[i].Selected = oldItems[i].Selected;
            }

            SetDDListCollection(items);
        }

        /// <summary>
        /// Skips unselected items and the empty placeholder row, then rebuilds each account from
        /// the attributes restored by GetDDListCollection; a missing AccountId becomes -1.
        /// </summary>
        public List<ExchangeAccount> GetSelectedAccounts()
        {
            var accounts = new List<ExchangeAccount>();

            foreach (ListItem item in this.GetDDListCollection())
            {
                if (item.Selected && !string.IsNullOrEmpty(item.Value))
                {
                    // AccountType is parsed from the enum name that GetDDLisItems wrote with
                    // ToString.
                    accounts.Add(new ExchangeAccount
                    {
                        AccountId = string.IsNullOrEmpty(item.Attributes["AccountId"]) ? -1 : Convert.ToInt32(item.Attributes["AccountId"]),
                        AccountName = item.Value,
                        DisplayName = string.IsNullOrEmpty(item.Attributes["DisplayName"]) ? string.Empty : item.Attributes["DisplayName"],
                        AccountType = (ExchangeAccountType)Enum.Parse(typeof(ExchangeAccountType), item.Attributes["ExchangeAccountType"]),
                        PrimaryEmailAddress = string.IsNullOrEmpty(item.Attributes["PrimaryEmailAddress"]) ? string.Empty : item.Attributes["PrimaryEmailAddress"]
                    });
                }
            }

            // Clears the selection only after the accounts are collected, so this call still
            // returns them.
            if (AutoResetSelection)
            {
                ResetDDList();
            }
            return accounts;
        }

        private void ResetDDList()
        {
            foreach (ListItem item in this.ddlUsers.Items)
            {
                item.Selected = false;
            }
        }

        /// <summary>
        /// A null array leaves the list unchanged; otherwise every item is marked or unmarked, so
        /// earlier disabled marks are replaced.
        /// </summary>
        private void BindDisabledAccounts(ExchangeAccount[] accounts)
        {
            if (accounts == null)
                return;
            var items = this.GetDDListCollection();
            foreach (var item in items)
            {
                // string.Equals here is an ordinal, case-sensitive comparison, unlike the
                // case-insensitive match in SetSelectedItem.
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
        /// Reapplies saved attributes by position: the n-th stored array goes to the n-th item, so
        /// the item count and order must match what was saved.
        /// </summary>
        private ListItem[] GetDDListCollection()
        {
            var items = (object[])this.ViewState["ddItems"];

            // update items with item attributes preserved
            if(items != null)
            {
                int n = 0;
                foreach (ListItem li in ddlUsers.Items)
                {
                    foreach (var attribute in (string[][])items[n++])
                    {
                        li.Attributes[attribute[0]] = attribute[1];
                    }
                }
            }
            return ddlUsers.Items.Cast<ListItem>().ToArray();
        }

        /// <summary>
        /// Fetches the accounts with the four type flags, removes the panel's own account, sorts,
        /// and replaces all list items.
        /// </summary>
        private void BindAccounts()
        {
            // load and sort accounts
            
            var accounts = ES.Services.ExchangeServer.SearchAccounts(
                PanelRequest.ItemID,
                PanelRequest.UserID,
                MailboxesEnabled,
                SharedMailboxesEnabled,
                ContactsEnabled,
                DistributionListsEnabled,
                true,
                true,
                false,
                string.Empty, string.Empty, string.Empty);

            // Exclude User all ready assigned under contact
            if (ExcludeAccountId > 0)
            {
                var newAccounts = new List<ExchangeAccount>();
                foreach (var account in accounts)
                {
                    if (account.AccountId != ExcludeAccountId)
                    {
                        newAccounts.Add(account);
                    }
                }

                accounts = newAccounts.ToArray();
            }

            // For example, "Ann" with "a@x" compares as "Anna@x" against "Ann" with "b@x" as
            // "Annb@x", so the first one comes first.
            Array.Sort(accounts, CompareAccount);
            // Direction is Ascending unless the ViewState key holds another value; Descending
            // reverses the sorted array.
            if (Direction == SortDirection.Descending)
            {
                Array.Reverse(accounts);
            }

			var ddItems = GetDDLisItems(accounts);

			// The ListBox items and the saved attributes are replaced together, which keeps their
			// positions in step.
			ddlUsers.Items.Clear();
			ddlUsers.Items.AddRange(ddItems);
			SetDDListCollection(ddItems);
		}

		/// <summary>
		/// Builds one option per account with its text, value, style and the attributes that
		/// GetSelectedAccounts later reads back.
		/// </summary>
		private ListItem[] GetDDLisItems(ExchangeAccount[] accounts)
		{
			List<ListItem> list = new List<ListItem>();

			//Add empty selection for single select
			if (SelectionMode == System.Web.UI.WebControls.ListSelectionMode.Single)
			{
				// In Single mode the list starts with an empty row whose Value is empty, so
				// GetSelectedAccounts never returns it.
				list.Add(new ListItem());
			}

			var disabledAccounts = GetDisabledAccounts();

			foreach (ExchangeAccount item in accounts)
			{
				// Text is the display name plus the UPN in parentheses, e.g. "Ann (ann@x)"; an
				// empty UPN leaves "Ann " with a trailing space.
				var option = new ListItem()
				{
					Text = (item.DisplayName + " " + (string.IsNullOrEmpty(item.UserPrincipalName) ? string.Empty : ("(" + item.UserPrincipalName + ")"))),
					Value = item.AccountName
				};

				// A "FFFFFF" color gets only the indent; any other value adds a background marker
				// image built from that color.
				if (item.Color == "FFFFFF")
				{
					option.Attributes.Add("style", "margin-left: 10px;");
				}
				else
				{
					option.Attributes.Add("style", "margin-left: 10px; background-image: url('/api/ColorMarker?colorHex=" + item.Color + "'); background-repeat: no-repeat; background-position: left center;");
				}
				option.Attributes.Add("ExchangeAccountType", item.AccountType.ToString());
				option.Attributes.Add("AccountName", item.AccountName);
				option.Attributes.Add("DisplayName", item.DisplayName);
				option.Attributes.Add("AccountId", item.AccountId.ToString());
				option.Attributes.Add("PrimaryEmailAddress", item.PrimaryEmailAddress);
				// The category is the enum's description text, taken from
				// Utils.GetEnumDescription.
				option.Attributes.Add("data-category", Utils.GetEnumDescription(item.AccountType));
				// Accounts stored by SetDisabledAccounts come out disabled whenever the list is
				// rebuilt.
				if (disabledAccounts.Contains(item.AccountName))
				{
					option.Attributes.Add("disabled", "disabled");
				}

				list.Add(option);
			}

			return list.ToArray();
		}

		/// <summary>
		/// Saves each item's attributes as an array of {key, value} pairs, one array per item and
		/// in item order, for GetDDListCollection to read back.
		/// </summary>
		private void SetDDListCollection(ListItem[] items)
		{
			var values = new object[items.Length];

			int n = 0;
			foreach (ListItem item in items)
			{
				int a = 0;
				string[][] attributes = new string[item.Attributes.Count][];
				foreach (string key in item.Attributes.Keys)
				{
					attributes[a++] = new string[] { key, item.Attributes[key] };
				}
				values[n++] = attributes;
			}

			this.ViewState["ddItems"] = values;
		}

		private SortDirection Direction
		{
			get
			{
				if (this.ViewState[DirectionString] != null)
				{
					return (SortDirection)this.ViewState[DirectionString];
				}
				return SortDirection.Ascending;
			}
			set
			{
				this.ViewState[DirectionString] = value;
			}
		}

		private static int CompareAccount(ExchangeAccount user1, ExchangeAccount user2)
		{
			// Orders by display name joined to the primary email address, using culture-sensitive
			// String.Compare.
			return String.Compare(user1.DisplayName + user1.PrimaryEmailAddress, user2.DisplayName + user2.PrimaryEmailAddress);
		}
	}
}

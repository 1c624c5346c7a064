/*
 * Shows organization users in a list box for single or multiple picking, and turns the selected
 * rows back into OrganizationUser objects. On the first request Page_Load calls BindAccounts,
 * which searches the organization, applies the exclusion flags, sorts by display name, builds list
 * items and selects SelectedAccountId if one is set. ListItem attributes are not kept in view
 * state by the ListBox, so SetDDListCollection saves them as key/value arrays and
 * GetDDListCollection copies them back by position. Every ViewState key is prefixed with ClientID,
 * and every change to the items ends with SetDDListCollection so the saved attributes stay aligned
 * with the list.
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

    public class OrganizationUserSelectorField : System.Web.UI.UserControl
    {
        /// <summary>
        /// Suffix joined to ClientID to form the ViewState key of the private Direction property.
        /// </summary>
        public const string DirectionString = "DirectionString";

        protected global::System.Web.UI.UpdatePanel MainUpdatePanel;

        protected global::System.Web.UI.WebControls.ListBox ddlUsers;

        /// <summary>
        /// As with the settings below, the value is kept in ViewState under ClientID plus the name;
        /// an unset key returns the default written in the getter.
        /// </summary>
        public bool DoPostBack
        {
            get
            {
                object obj = this.ViewState[this.ClientID + "DoPostBack"];
                return obj == null ? false : (bool)obj;
            }
            set
            {
                this.ViewState[this.ClientID + "DoPostBack"] = value;
            }
        }

        public ListSelectionMode SelectionMode
        {
            get
            {
                object obj = this.ViewState[this.ClientID + "SelectionMode"];
                return obj == null ? ListSelectionMode.Single : (ListSelectionMode)obj;
            }
            set
            {
                this.ViewState[this.ClientID + "SelectionMode"] = value;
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
                object obj = this.ViewState[this.ClientID + "Width"];
                return obj == null ? 200 : (int)obj;
            }
            set
            {
                this.ViewState[this.ClientID + "Width"] = value;
            }
        }

        /// <summary>
        /// Defaults to false here, so reading the selection leaves it in place unless a caller
        /// turns this on.
        /// </summary>
        public bool AutoResetSelection
        {
            get
            {
                object obj = this.ViewState[this.ClientID + "AutoResetSelection"];
                return obj == null ? false : (bool)obj;
            }
            set
            {
                this.ViewState[this.ClientID + "AutoResetSelection"] = value;
            }
        }

        /// <summary>
        /// Takes the first selected row; with AutoResetSelection on, a second read returns null
        /// because the first read cleared the selection.
        /// </summary>
        public OrganizationUser SelectedAccount
        {
            get
            {
                return GetSelectedAccounts().FirstOrDefault();
            }
        }

        /// <summary>
        /// A plain property, not stored in ViewState, so it holds only for the current request;
        /// BindAccounts selects this id after binding when it is above zero.
        /// </summary>
        public int SelectedAccountId { get; set; }

        public bool AllowManyControlsOnPage { get; set; }

        /// <summary>
        /// Passed to SearchAccounts as its last argument in BindAccounts.
        /// </summary>
        public bool IncludeMailboxes
        {
            get
            {
                object obj = this.ViewState[this.ClientID + "IncludeMailboxes"];
                return obj == null ? false : (bool)obj;
            }
            set
            {
                this.ViewState[this.ClientID + "IncludeMailboxes"] = value;
            }
        }

        /// <summary>
        /// When true, BindAccounts uses the mailbox-only filter, and ExcludeOCSUsers is not
        /// applied.
        /// </summary>
        public bool IncludeMailboxesOnly
        {
            get
            {
                object obj = this.ViewState[this.ClientID + "IncludeMailboxesOnly"];
                return obj == null ? false : (bool)obj;
            }
            set
            {
                this.ViewState[this.ClientID + "IncludeMailboxesOnly"] = value;
            }
        }

        public bool ExcludeOCSUsers
        {
            get
            {
                object obj = this.ViewState[this.ClientID + "ExcludeOCSUsers"];
                return obj == null ? false : (bool)obj;
            }
            set
            {
                this.ViewState[this.ClientID + "ExcludeOCSUsers"] = value;
            }
        }
        /// <summary>
        /// A missing key yields false through ?? before the cast, so the getter works the same as
        /// the null checks above.
        /// </summary>
        public bool ExcludeLyncUsers
        {
            get { return(bool)(this.ViewState[this.ClientID + "ExcludeLyncUsers"]??false);}
            set
            {
                this.ViewState[this.ClientID + "ExcludeLyncUsers"] = value;
            }
        }

        public bool OnlyAzureADUsers
        {
            get { return (bool)(this.ViewState[this.ClientID + "OnlyAzureADUsers"] ?? false); }
            set
            {
                this.ViewState[this.ClientID + "OnlyAzureADUsers"] = value;
            }
        }

        public bool ExcludeBESUsers
        {
            get
            {
                object obj = this.ViewState[this.ClientID + "ExcludeBESUsers"];
                return obj == null ? false : (bool)obj;
            }
            set
            {
                this.ViewState[this.ClientID + "ExcludeBESUsers"] = value;
            }
        }

        /// <summary>
        /// Read from the current panel request; BindAccounts drops the account with this id when it
        /// is above zero.
        /// </summary>
        public int ExcludeAccountId
        {
            get
            {
                return PanelRequest.AccountID;
            }
        }

        /// <summary>
        /// Runs on every request; the GetDDListCollection call is made for its side effect of
        /// copying the saved attributes back onto the posted items.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
			RegisterStatusScript();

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
		/// Stores the names first so that GetDDLisItems marks them on a later rebind, then marks
		/// the items already in the list.
		/// </summary>
		public void SetDisabledAccounts(OrganizationUser[] accounts)
        {
            this.ViewState[this.ClientID + "DisabledAccounts"] = accounts.Select(a => a.AccountName).ToArray();
            BindDisabledAccounts(accounts);
        }

        public string[] GetDisabledAccounts()
        {
            var disabledAccounts = this.ViewState[this.ClientID + "DisabledAccounts"];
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
            for (int i = 0; i < oldItems.Length; i++)
            {
                items[i].Selected = oldItems[i].Selected;
            }

            SetDDListCollection(items);
        }

        /// <summary>
        /// A null user is ignored; otherwise the match is made by AccountId, not by name.
        /// </summary>
        public void SetSelectedItem(OrganizationUser item)
        {
            if (item == null) { return; }

            SetSelectedItem(item.AccountId);
        }

        /// <summary>
        /// Compares the AccountId attribute as a string, e.g. 42 matches "42"; the empty
        /// placeholder has no AccountId attribute, so it never matches. Only the first match is
        /// selected, and other selections are left as they are.
        /// </summary>
        public void SetSelectedItem(int accountId)
        {
            var items = GetDDListCollection();
            foreach (var item in items)
            {
                if (item.Attributes["AccountId"] == accountId.ToString())
                {
                    item.Selected = true;
                    break;
                }
            }
            // The items are put back and their attributes saved again, so the stored arrays stay
            // aligned by position.
            ddlUsers.Items.Clear();
            ddlUsers.Items.AddRange(items);
            SetDDListCollection(items);
        }

        public void SetSelectedItems(OrganizationUser[] items)
        {
            // Does nothing unless SelectionMode is Multiple; then each item is selected in turn.
            if (SelectionMode == ListSelectionMode.Multiple)
            {
                foreach (OrganizationUser item in items)
                {
                    SetSelectedItem(item);
                }
            }
        }

        /// <summary>
        /// Skips unselected items and the empty placeholder row, then rebuilds each user from the
        /// restored attributes; a missing AccountId becomes 0.
        /// </summary>
        public List<OrganizationUser> GetSelectedAccounts()
        {
            var accounts = new List<OrganizationUser>();

            foreach (ListItem item in this.GetDDListCollection())
            {
                if (item.Selected && !string.IsNullOrEmpty(item.Value))
                {
                    // DisplayName is taken from the item text, so it carries the UPN suffix, e.g.
                    // "Ann (ann@x)".
                    accounts.Add(new OrganizationUser
                    {
                        AccountId = string.IsNullOrEmpty(item.Attributes["AccountId"]) ? 0 : Convert.ToInt32(item.Attributes["AccountId"]),
                        AccountName = item.Value,
                        DisplayName = item.Text,
                        AccountType = (ExchangeAccountType)Enum.Parse(typeof(ExchangeAccountType), item.Attributes["AccountType"]),
                        SamAccountName = string.IsNullOrEmpty(item.Attributes["SamAccountName"]) ? string.Empty : item.Attributes["SamAccountName"],
                        PrimaryEmailAddress = string.IsNullOrEmpty(item.Attributes["PrimaryEmailAddress"]) ? string.Empty : item.Attributes["PrimaryEmailAddress"],
                        SubscriberNumber = string.IsNullOrEmpty(item.Attributes["SubscriberNumber"]) ? string.Empty : item.Attributes["SubscriberNumber"],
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
        /// A null array leaves the list unchanged; otherwise every item is marked or unmarked with
        /// an ordinal, case-sensitive name match.
        /// </summary>
        private void BindDisabledAccounts(OrganizationUser[] accounts)
        {
            if (accounts == null)
                return;
            var items = this.GetDDListCollection();
            foreach (var item in items)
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
        /// Reapplies saved attributes by position: the n-th stored array goes to the n-th item, so
        /// the item count and order must match what was saved.
        /// </summary>
        private ListItem[] GetDDListCollection()
        {
            var items = (object[])this.ViewState[this.ClientID + "ddItems"];

            // update items with item attributes preserved
            if (items != null)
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
        /// Public, so a page can rebind after changing the filters; it always replaces all items
        /// and resets the saved attributes.
        /// </summary>
        public void BindAccounts()
        {
            // load and sort accounts
            var accounts = ES.Services.Organizations.SearchAccounts(PanelRequest.ItemID, string.Empty, string.Empty, string.Empty, IncludeMailboxes);

            // Exclude User all ready assigned under contact
            if (ExcludeAccountId > 0)
            {
                var newAccounts = new List<OrganizationUser>();
                foreach (var account in accounts)
                {
                    if (account.AccountId != ExcludeAccountId)
                    {
                        newAccounts.Add(account);
                    }
                }

                accounts = newAccounts.ToArray();
            }

            // Keeps an account only when ExternalEmail is not the empty string (a null value also
            // passes this check) and it is neither a BlackBerry user with ExcludeBESUsers set nor
            // a Lync user with ExcludeLyncUsers set. Despite its name, isExcluded being true means
            // the account is kept.
            if (IncludeMailboxesOnly)
            {
                var newAccounts = new List<OrganizationUser>();
                foreach (var account in accounts)
                {
                    bool isExcluded = false;
                    if (account.ExternalEmail != string.Empty)
                    {
                        isExcluded = true;
                    }
                    // The single & on bools gives the same result as && here, because both sides
                    // are plain values.
                    if (account.IsBlackBerryUser & ExcludeBESUsers)
                    {
                        isExcluded = false;
                    }
                    if (account.IsLyncUser & ExcludeLyncUsers)
                    {
                        isExcluded = false;
                    }
                    if (isExcluded == true)
                    {
                        newAccounts.Add(account);
                    }
                    
                }

                accounts = newAccounts.ToArray();
            }
            else if (ExcludeOCSUsers | ExcludeBESUsers | ExcludeLyncUsers)
            {
                var newAccounts = new List<OrganizationUser>();
                foreach (var account in accounts)
                {
                    // For example, with only ExcludeLyncUsers set, a Lync user is dropped, while
                    // an OCS-only user is kept because ExcludeOCSUsers is false.
                    bool isExcluded = true;
                    if (account.IsOCSUser & ExcludeOCSUsers)
                    {
                        isExcluded = false;
                    }
                    if(account.IsLyncUser & ExcludeLyncUsers)
                    {
                        isExcluded = false;
                    }
                    if (account.IsBlackBerryUser & ExcludeBESUsers)
                    {
                        isExcluded = false;
                    }
                    if (isExcluded == true)
                    {
                        newAccounts.Add(account);
                    }
                }

                accounts = newAccounts.ToArray();
            }

            // Sorting works on a new array from ToArray, so the filtered accounts array is left
            // unsorted.
            OrganizationUser[] sortedAccounts = accounts.ToArray();
            Array.Sort(sortedAccounts, CompareAccount);
            // Direction is Ascending unless its ViewState key holds another value; Descending
            // reverses the sorted array.
            if (Direction == SortDirection.Descending)
            {
                Array.Reverse(sortedAccounts);
            }

            var ddItems = GetDDLisItems(sortedAccounts);

            ddlUsers.Items.Clear();
            ddlUsers.Items.AddRange(ddItems);
            SetDDListCollection(ddItems);

            // Runs after SetDDListCollection, so SetSelectedItem reads the attributes just saved.
            if (this.SelectedAccountId > 0)
                this.SetSelectedItem(this.SelectedAccountId);
        }

        /// <summary>
        /// Builds one option per user with its text, value, style and the attributes that
        /// GetSelectedAccounts later reads back.
        /// </summary>
        private ListItem[] GetDDLisItems(OrganizationUser[] accounts)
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

            foreach (OrganizationUser item in accounts)
            {
                // Text is the display name plus the UPN in parentheses; an empty UPN leaves a
                // trailing space after the name.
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
                option.Attributes.Add("AccountType", item.AccountType.ToString());
                option.Attributes.Add("AccountName", item.AccountName);
                option.Attributes.Add("AccountId", item.AccountId.ToString());
                option.Attributes.Add("SamAccountName", item.SamAccountName);
                option.Attributes.Add("PrimaryEmailAddress", item.PrimaryEmailAddress);
                option.Attributes.Add("SubscriberNumber", item.SubscriberNumber);
                // Group and SecurityGroup accounts are listed under "Groups"; every other type is
                // listed under "Users".
                option.Attributes.Add("data-category", item.AccountType == ExchangeAccountType.Group || item.AccountType == ExchangeAccountType.SecurityGroup ? "Groups" : "Users");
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
        /// in item order, under the ClientID-prefixed key.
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

            this.ViewState[this.ClientID + "ddItems"] = values;
        }

        private SortDirection Direction
        {
            get
            {
                if (this.ViewState[this.ClientID + DirectionString] != null)
                {
                    return (SortDirection)this.ViewState[this.ClientID + DirectionString];
                }
                return SortDirection.Ascending;
            }
            set
            {
                this.ViewState[this.ClientID + DirectionString] = value;
            }
        }

        private static int CompareAccount(OrganizationUser user1, OrganizationUser user2)
        {
            // Orders by display name only, using culture-sensitive String.Compare; users with
            // equal names have no set order between them.
            return String.Compare(user1.DisplayName, user2.DisplayName);
        }
    }
}

/*
 * Fills a list box with organization or storage accounts, found on the first load by one of four
 * searches chosen by SearchOrganizationAccounts and UsePermissions, and sorted by display name.
 * Every ListItem carries attributes such as account type and id. ASP.NET does not persist ListItem
 * attributes across postbacks, so SetDDListCollection saves each item's key/value pairs in
 * ViewState["ddItems"]. GetDDListCollection writes them back onto the items by position on each
 * Page_Load and before any read. GetSelectedAccounts rebuilds ExchangeAccount objects from those
 * attributes. Options and disabled account names are also kept in view state, with defaults when
 * absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public partial class UserSelectorField : UserControl
    {
        public const string DirectionString = "DirectionString";

        public bool DoPostBack
        {
            get
            {
                object post = ViewState["DoPostBack"];

                // Unset view state means false.
                return post == null ? false : (bool)post;
            }
            set
            {
                ViewState["DoPostBack"] = value;
            }
        }

        public int ExcludeAccountId
        {
            // Taken from the request; accounts with this id are removed from organization search
            // results.
            get { return PanelRequest.AccountID; }
        }
        public ListSelectionMode SelectionMode
        {
            get {
                object item = ViewState["SelectionMode"];
                // Defaults to Single, which also adds a blank first item in GetDDLisItems.
                return item == null ? ListSelectionMode.Single : (ListSelectionMode)item;
            }
            set { ViewState["SelectionMode"] = value; }
        }

        public int Width
        {
            get
            {
                object item = ViewState["Width"];
                // Defaults to 200 when unset.
                return item == null ? 200 : Convert.ToInt32(item);
            }
            set { ViewState["Width"] = value; }
        }

        public bool AutoResetSelection
        {
            get {
                object item = ViewState["AutoResetSelection"];
                // Defaults to true, so unless it is set to false, reading selections clears them.
                return (item == null || (bool)item) ? true : false;
            }
            set { ViewState["AutoResetSelection"] = value; }
        }

        public bool UsePermissions
        {
            get {
                object item = ViewState["UsePermissions"];
                return item == null ? false : (bool)item;
            }
            set { ViewState["UsePermissions"] = value; }
        }

        public bool SearchOrganizationAccounts
        {
            get {
                object item = ViewState["SearchOrganizationAccounts"];
                return item == null ? false : (bool)item;
            }
            set { ViewState["SearchOrganizationAccounts"] = value; }
        }

        public bool IncludeOnlySecurityGroups
        {
            get
            {
                object item = ViewState["IncludeOnlySecurityGroups"];
                return item == null ? false : (bool)item;
            }
            set { ViewState["IncludeOnlySecurityGroups"] = value; }
        }

        public string AccountName
        {
            get
            {
                // Goes through GetSelectedAccounts, so with AutoResetSelection on, reading this
                // clears the selection and a second read returns null.
                return GetSelectedAccounts().Select(item => item.AccountName).FirstOrDefault();
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            RegisterStatusScript();


            // get postback data
            GetDDListCollection();

            // Applied on every load because these settings live in view state, not on the list
            // box.
            ddlUsers.SelectionMode = SelectionMode;
            ddlUsers.Width = Width;

            if (!IsPostBack)
                BindAccounts();
        }

        private void RegisterStatusScript()
        {
            Page.ClientScript.RegisterClientScriptInclude("chosen", ResolveUrl("~/Scripts/chosen.jquery.min.js"));
        }

        public void SetDisabledAccounts(ExchangeAccount[] accounts)
        {
            // Only names are stored, so GetDDLisItems can disable them on a later rebind;
            // BindDisabledAccounts marks the current items now.
            ViewState["DisabledAccounts"] = accounts.Select(a => a.AccountName).ToArray();
            BindDisabledAccounts(accounts);
        }

        public string[] GetDisabledAccounts()
        {
            object item = ViewState["DisabledAccounts"];
            return item == null ? new string[] {} : (string[])item;
        }

        protected void ddlUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // copy state to the main collection
            ListItem[] newItems = ((ListBox)sender).Items.Cast<ListItem>().ToArray();
            // Items are paired by index, so the sender's list must not have more items than the
            // stored list.
            ListItem[] items = GetDDListCollection();

            for (int i = 0; i < newItems.Length; i++)
            {
                items[i].Selected = newItems[i].Selected;
            }

            // store
            SetDDListCollection(items);
        }

        public List<ExchangeAccount> GetSelectedAccounts()
        {
            List<ExchangeAccount> items = new List<ExchangeAccount>();
            foreach (ListItem li in GetDDListCollection())
            {
                // Skips the blank Single-mode item, whose value is empty.
                if (li.Selected && !string.IsNullOrEmpty(li.Value))
                {
                    items.Add(new ExchangeAccount
                    {
                        AccountId = string.IsNullOrEmpty(li.Attributes["AccountId"]) ? -1 : Convert.ToInt32(li.Attributes["AccountId"]),
                        AccountName = li.Value,
                        DisplayName = li.Text,
                        AccountType = (ExchangeAccountType)Enum.Parse(typeof(ExchangeAccountType), li.Attributes["ExchangeAccountType"]),
                        IsO365Account = (!string.IsNullOrEmpty(li.Attributes["IsO365Account"])) && Convert.ToBoolean(li.Attributes["IsO365Account"])
                    });
                }
            }

            // The returned list items are the control's own, so this clears the selection and a
            // second call returns an empty list.
            if (AutoResetSelection)
                ResetDDList();

            return items;
        }

        private void ResetDDList()
        {
            foreach (var item in ddlUsers.Items)
                ((ListItem)item).Selected = false;
        }

        private void BindDisabledAccounts(ExchangeAccount[] accounts)
        {
            if (accounts == null)
                return;

            ListItem[] items = GetDDListCollection();

            foreach (ListItem item in items)
            {
                // Names must match exactly; items not in the list lose any earlier disabled
                // attribute.
                if (accounts.Any(a => string.Equals(a.AccountName, item.Value)))
                    item.Attributes.Add("disabled", "disabled");
                else
                    item.Attributes.Remove("disabled");
            }

            SetDDListCollection(items);
        }

        #region View State

        private ListItem[] GetDDListCollection()
        {
            // The saved state holds one pair array per item, matched to ddlUsers.Items by
            // position, so the item order must equal the order at save time.
            object[] state = (object[])ViewState["ddItems"];

            int k = 0;

            if (state != null)
            {
                foreach (ListItem li in ddlUsers.Items)
                {
                    foreach (string[] attr in (string[][])state[k++])
                    {
                        // Saved attributes overwrite or add to the item's attributes; others on
                        // the item are kept.
                        li.Attributes[attr[0]] = attr[1];
                    }
                }
            }

            return ddlUsers.Items.Cast<ListItem>().ToArray();
        }

        private void BindAccounts()
        {
            var accountsArray = new ExchangeAccount[0];
            if (SearchOrganizationAccounts)
            {
                accountsArray = UsePermissions ? ES.Services.Organizations.SearchOrganizationAccountsWithFoldersPermissions(PanelRequest.ItemID, string.Empty, string.Empty, string.Empty, IncludeOnlySecurityGroups) : ES.Services.Organizations.SearchOrganizationAccounts(PanelRequest.ItemID, string.Empty, string.Empty, string.Empty, IncludeOnlySecurityGroups);

                // Exclusion applies only to organization searches not limited to security groups,
                // and only for a positive id.
                if (!IncludeOnlySecurityGroups && ExcludeAccountId > 0)
                {
                    var accountsList = new List<ExchangeAccount>();
                    foreach (var currentAccount in accountsArray)
                    {
                        if (currentAccount.AccountId != ExcludeAccountId)
                        {
                            accountsList.Add(currentAccount);
                        }
                    }

                    accountsArray = accountsList.ToArray();
                }
                
            }
            else
            {
                accountsArray = UsePermissions ? ES.Services.EnterpriseStorage.SearchESAccountsWithPermissions(PanelRequest.ItemID, "", "%", "") : ES.Services.EnterpriseStorage.SearchESAccounts(PanelRequest.ItemID, "", "%", "");
            }
            
            // sort accounts
            Array.Sort(accountsArray, CompareAccount);
            if (Direction == SortDirection.Descending)
                Array.Reverse(accountsArray);


            var items = GetDDLisItems(accountsArray);

            ddlUsers.Items.Clear();
            ddlUsers.Items.AddRange(items);

            // Attributes are saved right after binding so the next postback can restore them.
            SetDDListCollection(items);
        }

        private ListItem[] GetDDLisItems(ExchangeAccount[] accounts)
        {
            List<ListItem> items = new List<ListItem>();
            // In Single mode the list starts with an empty item, whose empty value keeps it out of
            // GetSelectedAccounts.
            if (SelectionMode == ListSelectionMode.Single)
                items.Add(new ListItem());

            string[] disabled = GetDisabledAccounts();

            foreach (ExchangeAccount acct in accounts)
            {
                var item = new ListItem
                {
                    Text = acct.DisplayName + " " + (String.IsNullOrEmpty(acct.UserPrincipalName) ? string.Empty : "(" + acct.UserPrincipalName + ")"),
                    Value = acct.AccountName
                };

                // Only the exact string "FFFFFF" gets the plain margin; any other value, including
                // null, gets a color marker image from /api/ColorMarker.
                if (acct.Color == "FFFFFF")
                {
                    item.Attributes.Add("style", "margin-left: 10px;");
                }
                else
                {
                    item.Attributes.Add("style", "margin-left: 10px; background-image: url('/api/ColorMarker?colorHex=" + acct.Color + "'); background-repeat: no-repeat; background-position: left center;");
                }

                // These attributes are what GetSelectedAccounts reads back after a postback.
                item.Attributes.Add("ExchangeAccountType", acct.AccountType.ToString());
                item.Attributes.Add("AccountName", acct.AccountName);
                item.Attributes.Add("AccountId", acct.AccountId.ToString());
                item.Attributes.Add("IsO365Account", acct.IsO365Account.ToString());
                // Group and SecurityGroup accounts are tagged "Groups", all other types "Users".
                item.Attributes.Add("data-category", acct.AccountType == ExchangeAccountType.Group || acct.AccountType == ExchangeAccountType.SecurityGroup ? "Groups" : "Users");

                if (disabled.Contains(acct.AccountName))
                {
                    item.Attributes.Add("disabled", "disabled");
                }

                items.Add(item);
            }

            return items.ToArray();
        }

        private void SetDDListCollection(ListItem[] items)
        {
            // One entry per item, each an array of [key, value] pairs in the item's attribute key
            // order.
            object[] state = new object[items.Length];
            int k = 0;

            foreach (ListItem li in items)
            {
                int j = 0;
                string[][] attrsArray = new string[li.Attributes.Count][];

                foreach (string key in li.Attributes.Keys)
                {
                    attrsArray[j++] = new string[] { key, li.Attributes[key] };
                }

                state[k++] = attrsArray;
            }

            ViewState["ddItems"] = state;
        }

        #endregion

        #region Sorting

        private SortDirection Direction
        {
            get
            {
                // Unset view state means Ascending.
                if (ViewState[DirectionString] != null)
                    return ((SortDirection)(ViewState[DirectionString]));
                return SortDirection.Ascending;
            }
            set { ViewState[DirectionString] = value; }
        }

        private static int CompareAccount(ExchangeAccount user1, ExchangeAccount user2)
        {
            return string.Compare(user1.DisplayName, user2.DisplayName);
        }

        #endregion
    }
}

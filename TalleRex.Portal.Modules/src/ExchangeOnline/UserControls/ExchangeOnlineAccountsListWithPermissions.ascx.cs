/*
 * Lets a user build a list of Exchange Online accounts, each with a public folder permission
 * chosen per row. Accounts are picked in the embedded selector and added to the grid, and checked
 * rows can be deleted. Page_Init copies the selector's enabled account kinds from this control's
 * view state. After SetAccounts, an add, a delete and each load, accounts already in the grid are
 * disabled in the selector, and the Delete button shows only while the grid has rows. GetAccounts
 * rebuilds the accounts from the rendered rows, including each row's current dropdown permission.
 */
namespace TalleRex.Portal.ExchangeOnline.UserControls {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using ES = TalleRex.EnterpriseServer;

    using TalleRex.Portal.SkinControls;
    using TalleRex.Portal.UserControls;
    using TalleRex.Providers.Base.ExchangeOnlineServices;

    public partial class ExchangeOnlineAccountsListWithPermissions : Portal.UserControls.ItemsGridBase<ExchangeOnlineAccount> {

        /// <summary>
        /// Kept in view state so it survives postbacks. When set, Page_Load hands these accounts to
        /// the selector as extra items; it is null when never assigned.
        /// </summary>
        public IEnumerable<ExchangeOnlineAccount> Items {
            get { return ViewState[ItemsKeyState] as IEnumerable<ExchangeOnlineAccount>; }
            set { ViewState[ItemsKeyState] = value; }
        }

        /// <summary>
        /// Defaults to false when never set. Page_Init copies it to the selector, and view state is
        /// restored only after Init, so the value that reaches Page_Init must come from markup or
        /// be set before Init.
        /// </summary>
        public bool MailboxesEnabled {
            get { return (bool?)ViewState["MailboxesEnabled"] ?? false; }
            set { ViewState["MailboxesEnabled"] = value; }
        }

        public bool PublicFoldersEnabled {
            get { return (bool?)ViewState["PublicFoldersEnabled"] ?? false; }
            set { ViewState["PublicFoldersEnabled"] = value; }
        }

        public bool ContactsEnabled {
            get { return (bool?)ViewState["ContactsEnabled"] ?? false; }
            set { ViewState["ContactsEnabled"] = value; }
        }

        public bool DistributionListsEnabled {
            get { return (bool?)ViewState["DistributionListsEnabled"] ?? false; }
            set { ViewState["DistributionListsEnabled"] = value; }
        }

        protected override GridView Grid {
            get { return gvAccounts; }
        }

        private const string ItemsKeyState = "ItemsKeyState";
        /// <summary>
        /// Binds the given accounts through the base BindItems with false, whereas btnAdd_Click
        /// passes true. It then disables those accounts in the selector and shows Delete only if
        /// rows exist.
        /// </summary>
        public void SetAccounts(ExchangeOnlineAccount[] accounts)
        {
            BindItems(accounts, false);

            AccountListSelectorField.SetDisabledAccounts(GetItems(SelectedState.All).ToArray());

            btnDelete.Visible = GetGridViewItems(SelectedState.All).Any();
        }

        /// <summary>
        /// Returns every grid row as a new account whatever its checkbox state, with
        /// PublicFolderPermission taken from the row's dropdown. An empty grid gives an empty
        /// array.
        /// </summary>
        public ExchangeOnlineAccount[] GetAccounts()
        {
            var gridViewItems = GetGridViewAccounts(gvAccounts, SelectedState.All);

            var sourceList = new List<ExchangeOnlineAccount>();

            foreach (var item in gridViewItems)
            {
                sourceList.Add(item);
            }

            return sourceList.ToArray();
        }

        protected void Page_Init(object sender, EventArgs e)
        {
            AccountListSelectorField.MailboxesEnabled = MailboxesEnabled;
            AccountListSelectorField.PublicFoldersEnabled = PublicFoldersEnabled;
            AccountListSelectorField.ContactsEnabled = ContactsEnabled;
            AccountListSelectorField.DistributionListsEnabled = DistributionListsEnabled;
            AccountListSelectorField.AutoResetSelection = true;
        }

        /// <summary>
        /// The base Page_Load runs first. The extra items and disabled accounts are then reapplied
        /// to the selector on every request, postbacks included.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e) {

            base.Page_Load(sender, e);

            if(Items != null)
            {
                AccountListSelectorField.ExtraItems = Items.ToList();
            }

            AccountListSelectorField.SetDisabledAccounts(GetItems(SelectedState.All).ToArray());

            btnDelete.Visible = GetGridViewItems(SelectedState.All).Any();
        }

        /// <summary>
        /// Maps a recipient type id to a themed icon path. Contact gives Exchange/contact_16.gif
        /// and Group gives Exchange/dlist_16.gif; every other value, including one outside the
        /// enum, falls back to Exchange/mailbox_16.gif.
        /// </summary>
        public string GetAccountImage(int accountTypeId)
        {
            var accountType = (ExchangeOnlineRecipientType)accountTypeId;


            var imageName = "mailbox_16.gif";

            if (accountType == ExchangeOnlineRecipientType.Contact)
            {
                imageName = "contact_16.gif";
            }
            if (accountType == ExchangeOnlineRecipientType.Group)
            {
                imageName = "dlist_16.gif";
            }

            return GetThemedImage("Exchange/" + imageName);
        }

        /// <summary>
        /// Adds the accounts picked in the selector through BindItems with true, then refreshes the
        /// disabled accounts and the Delete button.
        /// </summary>
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            BindItems(AccountListSelectorField.SelectedItems, true);

            AccountListSelectorField.SetDisabledAccounts(GetItems(SelectedState.All).ToArray());

            btnDelete.Visible = GetGridViewItems(SelectedState.All).Any();
        }

        /// <summary>
        /// RemoveSelectedItems from the base class drops the checked rows. The selector is then
        /// told which accounts remain, so removed ones can be picked again.
        /// </summary>
        protected void btnDelete_Click(object sender, EventArgs e)
        {
            RemoveSelectedItems();

            AccountListSelectorField.SetDisabledAccounts(GetItems(SelectedState.All).ToArray());

            btnDelete.Visible = GetGridViewItems(SelectedState.All).Any();
        }

        /// <summary>
        /// Walks the rows in order and keeps those that match state. All keeps every row that has a
        /// chkSelect checkbox, Selected keeps only checked ones and Unselected only unchecked ones;
        /// rows without the checkbox are skipped.
        /// </summary>
        private List<ExchangeOnlineAccount> GetGridViewAccounts(GridView gv, SelectedState state)
        {

            List<ExchangeOnlineAccount> accounts = new List<ExchangeOnlineAccount>();
            for (int i = 0; i < gv.Rows.Count; i++) {
                GridViewRow row = gv.Rows[i];
                CheckBox chk = (CheckBox)row.FindControl("chkSelect");
                if (chk != null) {

                    BootstrapDropDownList ddlPermissions = (BootstrapDropDownList)row.FindControl("ddlPermissions");

                    ExchangeOnlineAccount account = new ExchangeOnlineAccount
                    {
                        Id = (string)gvAccounts.DataKeys[row.RowIndex][0],
                        DisplayName = ((Literal)row.FindControl("litDisplayName")).Text,
                        PrimaryEmailAddress = ((Literal)row.FindControl("litPrimaryEmailAddress")).Text,
                        PublicFolderPermission = ddlPermissions.SelectedValue,
                    };

                    if ((state == SelectedState.All) ||
                        ((state == SelectedState.Selected) && chk.Checked) ||
                        ((state == SelectedState.Unselected) && !chk.Checked)) {
                        accounts.Add(account);
                    }
                }
            }
            return accounts;
        }

        #region Grid Events

        /// <summary>
        /// Per-row reader for the base class. It returns null for a row without chkSelect or one
        /// filtered out by state; otherwise it builds an account from the row's data key, literals
        /// and dropdown, so the permission shown at postback is the one returned.
        /// </summary>
        override protected ExchangeOnlineAccount GetGridItem(GridViewRow row, SelectedState state)
        {
            CheckBox chk = (CheckBox)row.FindControl("chkSelect");
            if (chk == null
                || ((state == SelectedState.Selected) && !chk.Checked)
                || ((state == SelectedState.Unselected) && chk.Checked))
            {
                return null;
            }

            BootstrapDropDownList ddlPermissions = (BootstrapDropDownList)row.FindControl("ddlPermissions");

            return new ExchangeOnlineAccount
            {
                Id = (string)gvAccounts.DataKeys[row.RowIndex][0],
                DisplayName = ((Literal)row.FindControl("litDisplayName")).Text,
                PrimaryEmailAddress = ((Literal)row.FindControl("litPrimaryEmailAddress")).Text,
                PublicFolderPermission = ddlPermissions.SelectedValue,
            };
        }

        /// <summary>
        /// For each data row, selects the account's permission in the dropdown and copies it to the
        /// PermissionLabel hidden field. A permission missing from the dropdown's items is first
        /// appended as an extra item with the same text and value, so it can still be selected.
        /// </summary>
        protected void gvAccounts_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if(e.Row.RowType == DataControlRowType.DataRow)
            {
                BootstrapDropDownList ddlPermissions = (BootstrapDropDownList)e.Row.FindControl("ddlPermissions");

                HiddenField customValue = (HiddenField)e.Row.FindControl("PermissionLabel");

                ExchangeOnlineAccount account = e.Row.DataItem as ExchangeOnlineAccount;

                ListItem customListItem = new ListItem(account.PublicFolderPermission, account.PublicFolderPermission);

                if (ddlPermissions.Items.FindByValue(account.PublicFolderPermission) != null)
                {
                    customValue.Value = account.PublicFolderPermission;
                    ddlPermissions.SelectedValue = account.PublicFolderPermission;
                    return;
                }
                else
                {
                    customValue.Value = account.PublicFolderPermission;
                    ddlPermissions.Items.Add(customListItem);
                    ddlPermissions.SelectedValue = account.PublicFolderPermission;
                    ddlPermissions.DataBind();
                }
            }
        }

        /// <summary>
        /// Copies the new choice onto the row's bound account only when the row still has a
        /// DataItem. The cast assumes the dropdown's parent is a cell whose parent is the row.
        /// </summary>
        protected void ddlPermissions_SelectedIndexChanged(object sender, EventArgs e)
        {
            BootstrapDropDownList ddlPermissions = (BootstrapDropDownList)sender;

            GridViewRow row = (GridViewRow)ddlPermissions.Parent.Parent;

            ExchangeOnlineAccount account = row.DataItem as ExchangeOnlineAccount;

            if (account != null)
            {
                account.PublicFolderPermission = ddlPermissions.SelectedValue;
            }
        }

        /// <summary>
        /// Two accounts are equal when their Id strings match ordinally ignoring case, so "ABC" and
        /// "abc" count as one account.
        /// </summary>
        protected override bool Compare(ExchangeOnlineAccount first, ExchangeOnlineAccount second) {
            return (String.Compare(first.Id, second.Id, StringComparison.OrdinalIgnoreCase) == 0);
        }
        #endregion
    }
}

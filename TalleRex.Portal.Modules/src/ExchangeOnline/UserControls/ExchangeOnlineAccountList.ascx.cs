/*
 * Shows a grid of Exchange Online accounts next to an embedded selector used to add more.
 * Page_Load copies the Load flags and any cached or extra items into the selector before the base
 * load runs, and on the first request it binds distribution-group members. It then disables in the
 * selector every account already listed, and shows the delete button only while the grid has rows.
 * The add and delete handlers repeat those last two steps after changing the grid, so the selector
 * and the button stay in step with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.ExchangeOnlineServices.Contacts;
using TalleRex.Providers.ExchangeOnlineServices.DistributionGroups;
using TalleRex.WebPortal;
using AjaxControlToolkit;
using TalleRex.Portal.SkinControls;
using TalleRex.Providers.ExchangeOnlineServices.PublicFolders;

namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineAccountList : ItemsGridBase<ExchangeOnlineAccount>
    {
        private const string ItemsKeyState = "ItemsKeyState";
        private const string CacheItemsKeyState = "CacheItemsKeyState";
        #region Properties
        
        public ExchangeOnlineAccountSelector ExchangeOnlineAccountSelector
        {
            get { return accounts; }
        }

        public bool LoadMailboxes { get; set; }

        public bool LoadPublicFolders { get; set; }

        public bool LoadDistributionGroups { get; set; }

        public bool LoadContacts { get; set; }

        public bool ShowDistributionListMembers { get; set; }

        protected override GridView Grid
        {
            get { return gvAccounts; }
        }
        #endregion

        #region Event Handlers

        protected void Page_Load(object sender, EventArgs e)
        {
            accounts.MailboxesEnabled = LoadMailboxes;
            accounts.PublicFoldersEnabled = LoadPublicFolders;
            accounts.DistributionListsEnabled = LoadDistributionGroups;
            accounts.ContactsEnabled = LoadContacts;

            accounts.AutoResetSelection = true;
            // Cached items reach the selector only when the list has at least one entry. An empty
            // or unset list leaves the selector's value as it was.
            if (CacheItems != null && CacheItems.Count > 0)
            {
                accounts.CacheItems = CacheItems;
            }

            if (Items != null)
            {
                // Passes a List copy of the stored extra items. Nothing is passed while Items is
                // unset.
                accounts.ExtraItems = Items.ToList();
            }

            // The selector is fully configured before the base load runs.
            base.Page_Load(sender, e);

            // Members are bound only on the first request. On later requests the grid restores its
            // own rows from view state.
            if (!Page.IsPostBack)
                BindGroupMembers();

            accounts.SetDisabledAccounts(GetItems(SelectedState.All).ToArray());
            btnDelete.Visible = GetGridViewItems(SelectedState.All).Any();
        }

        public IEnumerable<ExchangeOnlineAccount> Items
        {
            // Returns null until a value is stored, which is why Page_Load checks before using it.
            get { return ViewState[ItemsKeyState] as IEnumerable<ExchangeOnlineAccount>; }
            set { ViewState[ItemsKeyState] = value; }
        }

        public List<ExchangeOnlineAccount> CacheItems
        {
            // The as-cast yields null when nothing is stored or the stored value is not a List.
            get { return ViewState[CacheItemsKeyState] as List<ExchangeOnlineAccount>; }
            set { ViewState[CacheItemsKeyState] = value; }
        }

        /// <summary>
        /// Held for the current request only, not in view state. If set before the first load, it
        /// replaces the service call in BindGroupMembers.
        /// </summary>
        public ExchangeOnlineDistributionGroupGeneralSettings GroupGeneralSettings { get; set; }

        private void BindGroupMembers()
        {
            if (!ShowDistributionListMembers)
                return;

            var exchange = new ExchangeOnlineHelper(this);

            // Uses the supplied settings when present. Otherwise it fetches the group named by the
            // request's Name within its ItemID.
            var items = (GroupGeneralSettings ?? exchange.GetDistributionGroupGeneralSettings(PanelRequest.ItemID, PanelRequest.Name)).Members;

            var members = new List<ExchangeOnlineAccount>();
            // Each grid row copies only the member's Id, primary address and display name.
            members.AddRange(items.Select(x => new ExchangeOnlineAccount
            {
                Id = x.Id,
                PrimaryEmailAddress = x.PrimaryEmailAddress,
                DisplayName = x.DisplayName
            }));

            gvAccounts.DataSource = members;
            gvAccounts.DataBind();
        }
        #endregion
        #region Pop up Modal Help Methods

        protected override bool Compare(ExchangeOnlineAccount first, ExchangeOnlineAccount second)
        {
            // Ids match case-insensitively, so "Sales" and "sales" count as the same account.
            return String.Compare(first.Id, second.Id, true) == 0;
        }


        protected override ExchangeOnlineAccount GetGridItem(GridViewRow row, SelectedState state)
        {
            var chkSelect = (CheckBox)row.FindControl("chkSelect");
            // && binds tighter than ||. A row is skipped when it has no checkbox, when Selected is
            // asked and it is unchecked, or when Unselected is asked and it is checked. With All,
            // every row that has a checkbox is kept.
            if (chkSelect == null || state == SelectedState.Selected && !chkSelect.Checked || state == SelectedState.Unselected && chkSelect.Checked)
                return null;


            // The Id is read from the row's first data key, so the grid must list Id first among
            // its data keys. The texts come from the row's literals.
            return new ExchangeOnlineAccount
            {
                Id = ((string)gvAccounts.DataKeys[row.RowIndex][0]),
                DisplayName = ((Literal)row.FindControl("litDisplayName")).Text,
                PrimaryEmailAddress = ((Literal)row.FindControl("litPrimaryEmailAddress")).Text
            };

        }

        #endregion

        #region btn Event Handler

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            BindItems(accounts.SelectedItems, true);
            accounts.SetDisabledAccounts(GetItems(SelectedState.All).ToArray());
            btnDelete.Visible = GetGridViewItems(SelectedState.All).Any();
        }

        protected void btnDelete_Click(object sender, EventArgs e)
        {
            RemoveSelectedItems();
            accounts.SetDisabledAccounts(GetItems(SelectedState.All).ToArray());
            btnDelete.Visible = GetGridViewItems(SelectedState.All).Any();
            // Refreshes AccountsUpdatePanel so the shortened grid and the delete button's new
            // visibility are sent back.
            AccountsUpdatePanel.Update();
        }
        #endregion

    }
}

/*
 * Modal popup for choosing a single Exchange Online account through a row command instead of
 * checkboxes. On the first request InitAccounts gathers mailboxes, distribution groups and
 * contacts, each only when its view-state flag is on, and passes the combined list to SetItems.
 * Picking a row finds that account by Id in OriginalItems, passes it to SaveCallBack as a one-item
 * list, hides the popup, and refreshes the parent's update panel whose Id is kept in
 * ParentUpdatePanelId. Search rebinds the grid with a filtered FilteredItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Common.Filtering;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.ExchangeOnlineServices.Contacts;
using TalleRex.Providers.ExchangeOnlineServices.DistributionGroups;
using TalleRex.Providers.ExchangeOnlineServices.PublicFolders;
using TalleRex.Providers.ResultObjects;


namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineAccountListPopupSingl : ItemsPopupGridBase<ExchangeOnlineAccount>
    {
        #region Properties

        /// <summary>
        /// View state keys for the flags and the parent panel Id. Each bool flag reads false until
        /// it is set.
        /// </summary>
        public const string MailboxEnabledStateKey = "MailboxEnabled";
        public const string DistributionListsEnabledStateKey = "DistributionListsEnabled";
        public const string ContactsEnabledStateKey = "ContactsEnabledStateKey";
        public const string ParentUpdatePanelIdStateKey = "ParentUpdatePanelIdStateKey";

        protected override GridView Grid
        {
            get { return gvPopupAccounts; }
        }

        public bool MailboxesEnabled
        {
            get { return ViewState[MailboxEnabledStateKey] == null ? false : (bool)ViewState[MailboxEnabledStateKey]; }
            set { ViewState[MailboxEnabledStateKey] = value; }
        }

        public bool DistributionListsEnabled
        {
            get { return ViewState[DistributionListsEnabledStateKey] == null ? false : (bool)ViewState[DistributionListsEnabledStateKey]; }
            set { ViewState[DistributionListsEnabledStateKey] = value; }
        }

        public bool ContactsEnabled
        {
            get { return ViewState[ContactsEnabledStateKey] == null ? false : (bool)ViewState[ContactsEnabledStateKey]; }
            set { ViewState[ContactsEnabledStateKey] = value; }
        }

        /// <summary>
        /// Must name an UpdatePanel that Parent.FindControl can find before a row is picked,
        /// because the row handler casts the found control and calls Update on it.
        /// </summary>
        public string ParentUpdatePanelId
        {
            get { return ViewState[ParentUpdatePanelIdStateKey] as string; }
            set { ViewState[ParentUpdatePanelIdStateKey] = value; }
        }

        #endregion

        #region Load/Shown/Hide methods

        /// <summary>
        /// The base load runs first, and the account list is built only on the first request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            if (!Page.IsPostBack)
            {
                InitAccounts();
            }
        }

        #endregion

        #region Pop up Modal Help Methods

        protected override bool Compare(ExchangeOnlineAccount first, ExchangeOnlineAccount second)
        {
            return String.Compare(first.Id, second.Id, true) == 0;
        }


        protected override ExchangeOnlineAccount GetGridItem(GridViewRow row, SelectedState state)
        {
            // Always returns null, so no row is read back from the grid through this override. The
            // choice arrives through gvPopupAccounts_RowCommand instead.
            return null;
        }

        #endregion

        #region btn Event Handler

        protected void cmdSearch_Click(object sender, ImageClickEventArgs e)
        {
            // Binds the ReflectionFilter result for the selected column and search text straight
            // to the grid.
            Grid.DataSource = ReflectionFilter.ApplyFilter(FilteredItems, ddlSearchColumn.SelectedValue, txtSearchValue.Text);
            Grid.DataBind();
        }

        public override void Show()
        {
            AddAccountsModal.Show();
        }

        public virtual void Hide()
        {
            AddAccountsModal.Hide();
        }
        #endregion
        #region Load Methods

        private void InitAccounts()
        {
            var exchange = new ExchangeOnlineHelper(this);

            var items = new List<ExchangeOnlineAccount>();
            if (MailboxesEnabled)
            {
                // Mailboxes and distribution groups both use Name as Id, so for them the row
                // command argument is matched against names.
                var mailboxes = exchange.GetAllMailboxes(PanelRequest.ItemID);
                items.AddRange(mailboxes.Select(x => new ExchangeOnlineAccount
                {
                    Id = x.Name,
                    PrimaryEmailAddress = x.PrimaryEmailAddress,
                    DisplayName = x.DisplayName
                }));

            }
            if (DistributionListsEnabled)
            {
                var distributionGroups = exchange.GetExchangeAllOnlineDistributionGroups(PanelRequest.ItemID);

                // For groups, the address is taken from EmailAddress.
                items.AddRange(distributionGroups.Select(x => new ExchangeOnlineAccount
                {
                    Id = x.Name,
                    PrimaryEmailAddress = x.EmailAddress,
                    DisplayName = x.DisplayName
                }));
            }

            if (ContactsEnabled)
            {
                var contactTableItems = exchange.GetExchangeAllOnlineContacts(PanelRequest.ItemID);
                // Contacts are added exactly as the helper returns them, already typed as
                // accounts.
                items.AddRange(contactTableItems);
            }

            // The list runs mailboxes, then groups, then contacts. With every flag off, an empty
            // list is passed.
            SetItems(items);
        }
        #endregion

        protected void gvPopupAccounts_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "SelectAccount")
            {
                // The argument is matched with ==, which is case-sensitive, rather than with
                // Compare. First throws when no item matches.
                SaveCallBack(new List<ExchangeOnlineAccount>() {OriginalItems.First(x => x.Id ==e.CommandArgument.ToString())});
                // Hiding the modal and then updating the parent panel lets the parent redraw with
                // the picked account.
                AddAccountsModal.Hide();
                ((UpdatePanel)Parent.FindControl(ParentUpdatePanelId)).Update();
            }
        }
    }
}

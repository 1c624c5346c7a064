/*
 * Modal popup listing Exchange Online accounts with checkboxes, for picking several at once. The
 * search button filters the inherited FilteredItems by the chosen column and text and rebinds the
 * grid. The add button passes every checked row to the inherited SaveCallBack. Show opens the
 * popup through its modal extender.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer.Base.Common.Filtering;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.ExchangeOnlineServices;

namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineAccountListPopup : ItemsPopupGridBase<ExchangeOnlineAccount>
    {
        #region Properties

        public const string MailboxEnabledStateKey = "MailboxEnabled";
        public const string DistributionListsEnabledStateKey = "DistributionListsEnabled";
        public const string IsInitEnabledStateKey = "IsInitEnabledStateKey";
        public const string IsSingleChoice = "IsInitEnabledStateKey";

        protected override GridView Grid
        {
            get { return gvPopupAccounts; }
        }

        public bool MailboxesEnabled
        {
            // An unset key reads as false. All three flags follow this pattern.
            get { return ViewState[MailboxEnabledStateKey] == null ? false : (bool)ViewState[MailboxEnabledStateKey]; }
            set { ViewState[MailboxEnabledStateKey] = value; }
        }

        public bool DistributionListsEnabled
        {
            get { return ViewState[DistributionListsEnabledStateKey] == null ? false : (bool)ViewState[DistributionListsEnabledStateKey]; }
            set { ViewState[DistributionListsEnabledStateKey] = value; }
        }

        public bool IsInitEnabled
        {
            get { return ViewState[IsInitEnabledStateKey] == null ? false : (bool)ViewState[IsInitEnabledStateKey]; }
            set { ViewState[IsInitEnabledStateKey] = value; }
        }


        #endregion

        #region Pop up Modal Help Methods

        protected override bool Compare(ExchangeOnlineAccount first, ExchangeOnlineAccount second)
        {
            // Ids are compared case-insensitively, so "ABC" and "abc" are treated as the same
            // account.
            return String.Compare(first.Id, second.Id, true) == 0;
        }


        protected override ExchangeOnlineAccount GetGridItem(GridViewRow row, SelectedState state)
        {
            var chkSelect = (CheckBox)row.FindControl("chkSelect");
            // A row is skipped when it has no checkbox, when Selected is asked and it is
            // unchecked, or when Unselected is asked and it is checked.
            if (chkSelect == null || state == SelectedState.Selected && !chkSelect.Checked || state == SelectedState.Unselected && chkSelect.Checked)
                return null;


            return new ExchangeOnlineAccount
            {
                Id = ((string)gvPopupAccounts.DataKeys[row.RowIndex][0]),
                DisplayName = ((Literal)row.FindControl("litDisplayName")).Text,
                PrimaryEmailAddress = ((Literal)row.FindControl("litPrimaryEmailAddress")).Text
            };

        }

        #endregion

        #region btn Event Handler

        protected void cmdSearch_Click(object sender, ImageClickEventArgs e)
        {
            // Filters FilteredItems through ReflectionFilter using the selected column value and
            // the search text, and binds the result straight to the grid without storing it.
            Grid.DataSource = ReflectionFilter.ApplyFilter(FilteredItems, ddlSearchColumn.SelectedValue, txtSearchValue.Text);
            Grid.DataBind();
        }

        protected void btnAddSelected_Click(object sender, EventArgs e)
        {
            // Requests Selected rows; for these, GetGridItem returns null on any unchecked row.
            var accounts = GetGridViewItems(SelectedState.Selected);
            SaveCallBack(accounts);
        }

        public override void Show()
        {
            AddAccountsModal.Show();
        }
        #endregion
    }
}

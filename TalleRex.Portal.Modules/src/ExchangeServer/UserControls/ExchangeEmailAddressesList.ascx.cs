/*
 * Edits a dynamic distribution group's email addresses in a grid, built on the shared items-grid
 * base that reads rows back into objects. Add, delete and set-as-primary each read the current
 * rows with GetItems, change that list and rebind it through SetItems. The total count and the
 * button states are recalculated on each rebind. A custom validator checks a new address against
 * the group's original addresses and asks the Exchange service whether the address is already in
 * use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.Providers.HostedSolution;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public class ExchangeEmailAddressesList : ItemsGridBase<ExchangeDynamicDistributionGroupEmail>
    {
        protected Label lblAddEmail;
        protected Localize locAccount;
        protected EmailAddress email;
        protected CustomValidator valEmailAddress;
        protected TalleRex.Portal.SkinControls.SimpleButton btnAddEmail;
        protected CollapsiblePanel secExistingAddresses;
        protected Panel ExistingAddresses;
        protected TalleRex.Portal.SkinControls.SimpleButton btnSetAsPrimary;
        protected TalleRex.Portal.SkinControls.SimpleButton btnDeleteAddresses;
        protected GridView gvEmails;
        protected Localize locTotal;
        protected Label lblTotal;

        public string MessageBoxId { get; set; }

        #region Properties

        protected override GridView Grid
        {
            get { return gvEmails; }
        }

        protected SimpleMessageBox MessageBox
        {
            get
            {
                return Parent.FindControl(MessageBoxId) as SimpleMessageBox;
            }
        }

        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }

        #region Overrides

        protected override bool Compare(ExchangeDynamicDistributionGroupEmail first, ExchangeDynamicDistributionGroupEmail second)
        {
            return string.Compare(first.Email, second.Email, true) == 0;
        }

        protected override ExchangeDynamicDistributionGroupEmail GetGridItem(GridViewRow row, SelectedState state)
        {
            var checkBox = (CheckBox)row.FindControl("chkSelect");

            // Returns null for a row without a checkbox or whose check state differs from the
            // requested one. With Selected only checked rows yield items; with Unselected only
            // unchecked rows do.
            if (checkBox == null || ((state == SelectedState.Selected && !checkBox.Checked) || (state == SelectedState.Unselected && checkBox.Checked)))
            {
                return null;
            }

            return new ExchangeDynamicDistributionGroupEmail
            {
                Email = ((Literal)row.FindControl("litEmailAddress")).Text,
                Primary = bool.Parse(((HiddenField)row.FindControl("hdnIsPrimary")).Value)
            };
        }

        public override void SetItems(IEnumerable<ExchangeDynamicDistributionGroupEmail> items)
        {
            base.SetItems(items);

            lblTotal.Text = items.Count().ToString();
            // The row count is read after the base call rebinds the grid. Delete and set-primary
            // stay disabled until there are at least two addresses, so the last one can't be
            // removed.
            btnDeleteAddresses.Enabled = btnSetAsPrimary.Enabled = gvEmails.Rows.Count > 1;
        }

        #endregion

        #region Event handling methods

        protected void btnDeleteAddresses_Click(object sender, EventArgs e)
        {
            // Deleting means keeping the unchecked rows and rebinding them.
            var items = GetItems(SelectedState.Unselected);

            SetItems(items);
        }

        protected void btnSetAsPrimary_Click(object sender, EventArgs e)
        {
            // If several rows are checked, only the first one becomes primary.
            var checkedEmail = GetItems(SelectedState.Selected).FirstOrDefault();
            if (checkedEmail == null)
            {
                MessageBox.ShowWarningMessage("PRIMARY_EMAIL_IS_NOT_CHECKED");

                return;
            }

            var items = GetItems(SelectedState.All).ToList();
            items.ForEach(x => x.Primary = false);
            // Clears every flag first, so exactly one address is primary afterwards. The match
            // here uses == and is case-sensitive.
            items.First(x => x.Email == checkedEmail.Email).Primary = true;

            SetItems(items);
        }

        protected void btnAddEmail_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            var emailAddress = email.Email;
            var items = GetItems(SelectedState.All);
            // New addresses are never primary.
            items.Add(new ExchangeDynamicDistributionGroupEmail
            {
                Email = emailAddress,
                Primary = false
            });

            SetItems(items);

            // Clears the input so the same address isn't added again on the next click.
            email.AccountName = string.Empty;
        }

        protected void valEmailAddress_ServerValidate(object source, ServerValidateEventArgs args)
        {
            try
            {
                // check whether email address exists in the original collection
                var originalItems = _viewFilter == null ? OriginalItems : _viewFilter.Apply(OriginalItems);
                // An address from the original set that was removed in this session can be
                // re-added without asking the server. Any other address is valid only if the
                // Exchange service reports no existing recipient with it.
                if (originalItems.Any(x => x.Email.ToLowerInvariant() == email.Email.ToLowerInvariant()) &&
                    GetGridViewItems(SelectedState.All).All(x => x.Email.ToLowerInvariant() != email.Email.ToLowerInvariant()))
                {
                    args.IsValid = true;

                    return;
                }

                // check whether email address is registered for account
                args.IsValid = !ES.Services.ExchangeServer.CheckRecipientExist(PanelRequest.ItemID, email.Email);
            }
            catch (Exception ex)
            {
                // On failure the error is shown and args.IsValid is left as it was.
                MessageBox.ShowErrorMessage("EO_EMAIL_ADDRESSES_AVAILABILITY_CHECK", ex);
            }
        }

        #endregion
    }
}

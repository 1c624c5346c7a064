/*
 * Shows a grid of a group's email addresses, where each edit rebuilds the whole list and rebinds
 * it. Items are read back from grid rows using each row's checkbox, its address literal and a
 * hidden primary flag. Delete, set-primary and add each build a new list and pass it to SetItems,
 * which also updates the total and button state. Addresses are compared without regard to case.
 * MessageBox finds its target in the parent by MessageBoxId, so that property must name a
 * SimpleMessageBox sibling before warnings can be shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ExchangeOnline.DistributionGroups.UserControls
{
	public partial class EoEmailAddressesList : Portal.UserControls.ItemsGridBase<Providers.Base.ExchangeOnlineServices.ExchangeOnlineEmailAddress>
	{
		#region private members

		/// <summary>
		/// This is created on every load, because the server validator uses it on postbacks.
		/// </summary>
		private ExchangeOnlineHelper _helper;

		#endregion

		#region public properties
		
		public string MessageBoxId { get; set; }
		protected override GridView Grid { get { return gvEmails; } }

		protected Portal.UserControls.SimpleMessageBox MessageBox
		{
			get
			{
				// This returns null when the parent has no control of type SimpleMessageBox with
				// that ID.
				return this.Parent.FindControl(this.MessageBoxId) as Portal.UserControls.SimpleMessageBox;
			}
		}

		#endregion

		#region events

		protected void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			_helper = new ExchangeOnlineHelper(this);
		}

		protected override bool Compare(Providers.Base.ExchangeOnlineServices.ExchangeOnlineEmailAddress first, Providers.Base.ExchangeOnlineServices.ExchangeOnlineEmailAddress second)
		{
			return string.Compare(first.EmailAddress, second.EmailAddress, ignoreCase: true) == 0;
		}

		protected override Providers.Base.ExchangeOnlineServices.ExchangeOnlineEmailAddress GetGridItem(GridViewRow row, Portal.UserControls.SelectedState state)
		{
			var chkSelect = (CheckBox) row.FindControl("chkSelect");

			// Because && binds tighter than ||, a row is skipped if it has no checkbox, if
			// Selected was asked for and the box is unchecked, or if Unselected was asked for and
			// it is checked; All keeps every row that has a checkbox.
			if (chkSelect == null || state == SelectedState.Selected && !chkSelect.Checked || state == SelectedState.Unselected && chkSelect.Checked)
            {
                return null;
            }

			var emailAddress = ((Literal) row.FindControl("litEmailAddress")).Text;
			// bool.Parse accepts only "True" or "False" (case-insensitive), so the hidden field
			// must hold one of them.
			var isPrimary = bool.Parse(((HiddenField) row.FindControl("hdnIsPrimary")).Value);

		    return new Providers.Base.ExchangeOnlineServices.ExchangeOnlineEmailAddress()
		        {
		            EmailAddress = emailAddress,
		            IsPrimary = isPrimary
		        };
		}


        public override void SetItems(IEnumerable<Providers.Base.ExchangeOnlineServices.ExchangeOnlineEmailAddress> items)
        {
            base.SetItems(items);
            // The total counts the items passed in, not the rendered rows.
            lblTotal.Text = items.Count().ToString();

            // The row count is read after base.SetItems has rebound the grid, so both buttons are
            // disabled when one address or none remains.
            btnDeleteAddresses.Enabled = btnSetAsPrimary.Enabled = gvEmails.Rows.Count > 1;
        }

        protected void btnDeleteAddresses_Click(object sender, EventArgs e)
        {
            // Keeping only the unchecked rows removes every checked one.
            var emails = GetItems(SelectedState.Unselected);

            SetItems(emails);
        }

		protected void btnSetAsPrimary_Click(object sender, EventArgs e)
		{
            // If several rows are checked, only the first becomes primary.
            var checkedEmail = GetItems(SelectedState.Selected).FirstOrDefault();

		    if (checkedEmail == null)
		    {
                this.MessageBox.ShowWarningMessage("PRIMARY_EMAIL_IS_NOT_CHECKED");
		        return;
		    }

            var emails = GetItems(SelectedState.All).ToList();

            // Every flag is cleared first, so exactly one address ends up primary.
            emails.ForEach(x => x.IsPrimary = false);

		    emails.First(x => x.EmailAddress == checkedEmail.EmailAddress).IsPrimary = true;

            SetItems(emails);
        }

		protected void btnAddEmail_Click(object sender, EventArgs e)
		{
			if (!Page.IsValid)
				return;

			var emailAddress = email.Email;
			var emails = GetItems(SelectedState.All);

            // A new address is always added as non-primary.
            emails.Add(new Providers.Base.ExchangeOnlineServices.ExchangeOnlineEmailAddress()
                {
                    EmailAddress = emailAddress,
                    IsPrimary = false
                });

            SetItems(emails);

			// The input is cleared only after the list has been rebound.
			email.AccountName = string.Empty;
		}

		protected void valEmailAddress_ServerValidate(object source, ServerValidateEventArgs args)
		{
			try
			{
				if ((_viewFilter == null ? OriginalItems : _viewFilter.Apply(OriginalItems)).Any(x => x.EmailAddress.ToLowerInvariant() == email.Email.ToLowerInvariant()) &&
                    GetGridViewItems().All(x => x.EmailAddress.ToLowerInvariant() != email.Email.ToLowerInvariant()))
				{
					args.IsValid = true;
					return;
				}

				args.IsValid = _helper.CheckEmailAdressesAvailability(PanelRequest.ItemID, new Providers.Base.ExchangeOnlineServices.ExchangeOnlineEmailAddress()
					{
					    EmailAddress = email.Email
					});
			}
			catch (Exception ex)
			{
				// On an exception args.IsValid is left as it came in, and the error is shown
				// through the parent's message box.
				this.MessageBox.ShowErrorMessage("EO_EMAIL_ADDRESSES_AVAILABILITY_CHECK", ex);
			}
		}

		#endregion
	}
}

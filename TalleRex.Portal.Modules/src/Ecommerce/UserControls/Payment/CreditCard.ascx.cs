/*
 * Wraps a credit card entry form as a user control. BindYears fills the expiration-year list once,
 * adding an extra year when a saved card has one. Item reads the fields into a
 * CustomerPaymentProfileCreditCard, and its setter shows a saved card. The validation properties
 * apply one group or one enabled flag to all five validators.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Providers.Ecommerce;

namespace TalleRex.Portal.Ecommerce.UserControls.Payment
{
    public partial class CreditCard : TalleRexControlBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The year list is rebuilt on every load, including postbacks, but BindYears only adds
            // items the first time.
            BindYears();
        }

        private void BindYears(int? value = null)
        {
            // Items are added only while the list still holds exactly one item, so repeated calls
            // do not duplicate the years. It also means a year passed in after the list is already
            // filled is not added.
            if (ddlExpirationDate_Year.Items.Count == 1)
            {
                // The list covers the current year and the nine years after it. A nonzero saved
                // year is merged in by Union without making a duplicate, and the result is sorted.
                // For example, a card expiring two years ago shows that year at the top, ahead of
                // the ten current ones.
                ddlExpirationDate_Year.Items.AddRange(Enumerable.Range(DateTime.Now.Year, 10).Union(value.HasValue && value != 0 ? new[] { value.Value } : new int[] { }).OrderBy(o => o).Select(o => new ListItem(o.ToString(), o.ToString())).ToArray());
                ddlExpirationDate_Year.DataBind();
            }
        }

        public CustomerPaymentProfileCreditCard Item
        {
            get
            {
                // The parse calls throw if a dropdown's selected value is not an integer, for
                // instance an empty placeholder.
                return new CustomerPaymentProfileCreditCard()
                {
                    CardNumber = txtCardNumber.Text.Trim(),
                    CardCode = txtCVV.Text.Trim(),
                    ExpirationDateYear = int.Parse(ddlExpirationDate_Year.SelectedValue.Trim()),
                    ExpirationDateMonth = (MonthCode)int.Parse(ddlExpirationDate_Month.SelectedValue.Trim())
                };
            }
            set
            {
                // The saved number and code go into placeholder attributes, not Text. Unless the
                // user types new values, the getter therefore reads back empty strings for them.
                txtCardNumber.Attributes["placeholder"] = value.CardNumber;
                txtCVV.Attributes["placeholder"] = value.CardCode ?? "";
                ddlExpirationDate_Month.SelectedValue = string.Format("{0}", (int)value.ExpirationDateMonth);
                // The saved year is offered to BindYears before it is selected, so that an
                // expiration year outside the ten-year range can exist in the list when this runs
                // before the list is first filled.
                BindYears(value.ExpirationDateYear);
                ddlExpirationDate_Year.SelectedValue = string.Format("{0}", value.ExpirationDateYear);
            }
        }

        public string ValidationGroup
        {
            get
            {
                // Only the card-number validator is read, which relies on the setter keeping all
                // five validators in the same group.
                return valRequiredCardNumber.ValidationGroup;
            }
            set
            {
                valRequiredCardNumber.ValidationGroup = valCardNumber.ValidationGroup = valCVV.ValidationGroup = valRequiredExpirationDate_Month.ValidationGroup = valRequiredExpirationDate_Year.ValidationGroup = value;
            }
        }

        public bool ValidationEnabled
        {
            get
            {
                return valRequiredCardNumber.Enabled;
            }
            set
            {
                valRequiredCardNumber.Enabled = valCardNumber.Enabled = valCVV.Enabled = valRequiredExpirationDate_Month.Enabled = valRequiredExpirationDate_Year.Enabled = value;
            }
        }
    }
}

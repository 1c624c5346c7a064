/*
 * Wraps a bank account entry form as a user control. Item turns the form fields into a
 * CustomerPaymentProfileBankAccount and back again. ValidationGroup and ValidationEnabled push a
 * single setting onto all four required-field validators.
 */
using System;
using System.Web.UI;
using TalleRex.Providers.Ecommerce;

namespace TalleRex.Portal.Ecommerce.UserControls.Payment
{
    public partial class BankAccount : TalleRexControlBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        public CustomerPaymentProfileBankAccount Item
        {
            get
            {
                // A new object is built on every read from the trimmed text boxes. int.Parse
                // throws if the account-type list's selected value is not an integer.
                return new CustomerPaymentProfileBankAccount
                {
                    AbaRoutingNumber = txtRoutingNumber.Text.Trim(),
                    AccountNumber = txtAccountNumber.Text.Trim(),
                    AccountType = (CustomerPaymentProfileBankAccountType)int.Parse(ddlAccountType.SelectedValue),
                    BankName = txtBankName.Text.Trim(),
                    NameOnAccount = txtAccountName.Text.Trim()
                };
            }
            set
            {
                txtAccountName.Text = value.NameOnAccount;
                // The dropdown's values are the numeric enum values as strings, which matches the
                // cast that the getter parses back.
                ddlAccountType.SelectedValue = ((int)value.AccountType).ToString();
                txtBankName.Text = value.BankName;
                txtRoutingNumber.Text = value.AbaRoutingNumber;
                txtAccountNumber.Text = value.AccountNumber;
            }
        }

        public string ValidationGroup
        {
            get
            {
                // Only the bank-name validator is read, which relies on the setter having given
                // all four validators the same group.
                return valRequiredBankName.ValidationGroup;
            }
            set
            {
                valRequiredBankName.ValidationGroup = valRequiredAccountNumber.ValidationGroup = valRequiredRoutingNumber.ValidationGroup = valRequiredAccountType.ValidationGroup = value;
            }
        }

        public bool ValidationEnabled
        {
            get
            {
                // Only the bank-name validator is read, which relies on the setter having enabled
                // or disabled all four validators together.
                return valRequiredBankName.Enabled;
            }
            set
            {
                valRequiredBankName.Enabled = valRequiredAccountNumber.Enabled = valRequiredRoutingNumber.Enabled = valRequiredAccountType.Enabled = value;
            }
        }
    }
}

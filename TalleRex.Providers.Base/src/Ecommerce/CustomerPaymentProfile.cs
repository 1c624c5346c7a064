using System;

// A customer's stored payment method at the payment gateway, as the Ecommerce provider creates
// and updates it; the provider reads it and the enterprise server's gateway client sets it.
namespace TalleRex.Providers.Ecommerce
{
    [AutoDataContract]
    public class CustomerPaymentProfile
    {
        public string CustomerPaymentProfileId { get; set; }

        public bool DefaultPaymentProfile { get; set; }

        public CustomerPaymentProfileType CustomerType { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Company { get; set; }

        public string Address { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        public string Country { get; set; }

        public string Phone { get; set; }

        public string Fax { get; set; }

        /// <summary>Null when the profile pays from a bank account.</summary>
        public CustomerPaymentProfileCreditCard CreditCard { get; set; }

        public CustomerPaymentProfileBankAccount BankAccount { get; set; }

        public override string ToString()
        {
            return ToString(true);
        }

        /// <summary>
        /// The caption of the profile in the portal's lists: the card's or account's last four
        /// digits, after its kind when includeType is set (the portal's grid shows the kind in a
        /// column of its own and asks for the text without it). The enterprise server's
        /// EsCustomerPaymentProfile overrides it for credit accounts.
        /// </summary>
        public virtual string ToString(bool includeType)
        {
            if (CreditCard != null)
            {
                return (includeType ? "Credit Card: " : "") + MaskNumber(CreditCard.CardNumber);
            }
            if (BankAccount != null)
            {
                var bank = string.IsNullOrEmpty(BankAccount.BankName) ? "" : BankAccount.BankName + " ";
                return (includeType ? "Bank Account: " : "") + bank + MaskNumber(BankAccount.AccountNumber);
            }
            return CustomerPaymentProfileId ?? string.Empty;
        }

        private static string MaskNumber(string number)
        {
            if (string.IsNullOrEmpty(number))
            {
                return string.Empty;
            }
            return "****" + (number.Length > 4 ? number.Substring(number.Length - 4) : number);
        }
    }

    [AutoDataContract]
    public class CustomerPaymentProfileBankAccount
    {
        public CustomerPaymentProfileBankAccountType AccountType { get; set; }

        public string AbaRoutingNumber { get; set; }

        public string AccountNumber { get; set; }

        public string NameOnAccount { get; set; }

        public string BankName { get; set; }

        public CustomerPaymentProfileBankAccount() { }

        /// <summary>A copy; EcommerceDataProvider stores an ACH account (TalleRex.EnterpriseServer.Base's BankInformation converts to this type) through it.</summary>
        public CustomerPaymentProfileBankAccount(CustomerPaymentProfileBankAccount account)
        {
            AccountType = account?.AccountType ?? default;
            AbaRoutingNumber = account?.AbaRoutingNumber;
            AccountNumber = account?.AccountNumber;
            NameOnAccount = account?.NameOnAccount;
            BankName = account?.BankName;
        }
    }

    [AutoDataContract]
    public class CustomerPaymentProfileCreditCard
    {
        /// <summary>
        /// Holds raw card data.
        /// </summary>
        public string CardNumber { get; set; }

        public int ExpirationDateYear { get; set; }

        /// <summary>
        /// The month is an enum and the year is a full integer.
        /// </summary>
        public MonthCode ExpirationDateMonth { get; set; }

        public string CardCode { get; set; }
    }

    /// <summary>
    /// Numbered 1 to 12, the same as DateTime.Month, so a cast needs no offset (as the enterprise
    /// server's own MonthCode).
    /// </summary>
    public enum MonthCode
    {
        January = 1,
        February = 2,
        March = 3,
        April = 4,
        May = 5,
        June = 6,
        July = 7,
        August = 8,
        September = 9,
        October = 10,
        November = 11,
        December = 12
    }
}

/*
 * Holds one payment line of a statement. Detail labels it with the payer's name and then either
 * the card number or the account number and bank.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    public class AccountStatementPayment
    {
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public int UserId { get; set; }
        public decimal Amount { get; set; }
        public string AmountStr => $"{Amount:N2}";
        public string BankName { get; set; }
        public string AccountNumber { get; set; }
        public string CardNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PaymentType { get; set; }

        public string Detail
        {
            get
            {
                // Trim drops the joining space when one name part is missing; when both are null
                // the result is an empty string.
                string details = (FirstName + " " + LastName).Trim();
                // A card number wins, and the account number is used only when the card number is
                // empty. Example: name "A B", account "123", bank "Z" gives "A B, Account Number:
                // 123 (Z)".
                if (!string.IsNullOrEmpty(CardNumber))
                {
                    details = details + ", Card Number: " + CardNumber;
                }
                else if (!string.IsNullOrEmpty(AccountNumber))
                {
                    details = details + ", Account Number: " + AccountNumber;
                    if (!string.IsNullOrEmpty(BankName))
                    {
                        details = details + " (" + BankName + ")";
                    }
                }

                return details;
            }
        }
    }
}

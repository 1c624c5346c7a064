/*
 * Holds the card data for a customer payment profile: the number, a security code, and an expiry
 * split into an int year and a MonthCode month.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.Ecommerce
{
    [AutoDataContract]
    public class CustomerPaymentProfileCreditCard
    {
        public string CardNumber { get; set; }

        public int ExpirationDateYear { get; set; }

        public MonthCode ExpirationDateMonth { get; set; }

        public string CardCode { get; set; }
    }
}

using System.Reflection;
using TalleRex.Providers.Ecommerce;

namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    /// <summary>
    /// Payment profile that may instead be a local credit account, in which case its text shows the
    /// account name.
    /// </summary>
    public class EsCustomerPaymentProfile : CustomerPaymentProfile
    {
        public int Id { get; set; }
        public CustomerPaymentProfileCeditAccount CreditAccount { get; set; }

        public override string ToString()
        {
            if(CreditAccount != null)
            {
                return "Credit Account: " + CreditAccount.CreditAccountName;
            }
            return base.ToString();
        }



        public override string ToString(bool includeType)
        {
            if (CreditAccount != null)
            {
                return (includeType ? "Credit Account: " : "") + CreditAccount.CreditAccountName;
            }
            return base.ToString(includeType);
        }

        /// <summary>
        /// Copies every base property by name into a new plain CustomerPaymentProfile, dropping Id
        /// and CreditAccount.
        /// </summary>
        public CustomerPaymentProfile GetBase()
        {
            var base_profile = new CustomerPaymentProfile();
            foreach(var property in typeof(CustomerPaymentProfile).GetProperties())
            {
                property.SetValue(base_profile, this.GetType().GetProperty(property.Name).GetValue(this));
            }
            return base_profile;
        }


        /// <summary>
        /// True only for credit-account profiles.
        /// </summary>
        public bool IsLocal()
        {
            return CreditAccount != null;
        }

        // TalleRex.EnterpriseServer.DataBase Migration3065 ("Payment Profile for ACH Payments"): EcPaymentProfiles.ProfileType int; ACH profiles
        // are the WellsFargo gateway's, their account kept in ACHBankAccount (stored through the BankAccount columns).
        public ApiClients.ProfileType ProfileType { get; set; }
        public ApiClients.WellsFargo.BankInformation ACHBankAccount { get; set; }
    }

    public class CustomerPaymentProfileCeditAccount
    {
        public string CreditAccountName { get; set; }
    }
}

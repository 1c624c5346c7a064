using System;

namespace TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.WellsFargo
{
    /// <summary>
    /// An ACH payment as IWellsFargoGateway.OriginateACHPayment posts it: WellsFargoController.NewACHPayment maps a
    /// stored transaction onto it (the customer's payment profile pays, the reseller's bank is paid).
    /// </summary>
    public class ACHPayment
    {
        public string PaymentId { get; set; }
        public decimal PaymentAmount { get; set; }
        public DateTime PaymentDateValue { get; set; }
        public DebitCreditIndicator DebitCreditIndicator { get; set; }
        public PaymentFormat PaymentFormat { get; set; }
        public string PaymentDescription { get; set; }
        public PaymentAccount Payer { get; set; }
        public PaymentAccount Payee { get; set; }
    }

    /// <summary>One side of an <see cref="ACHPayment"/>.</summary>
    public class PaymentAccount
    {
        public string Name { get; set; }
        public Address Address { get; set; }
        public BankInformation BankInformation { get; set; }
    }

    /// <summary>The bank account of a <see cref="PaymentAccount"/>.</summary>
    public class BankInformation
    {
        public string Name { get; set; }
        public Address Address { get; set; }
        public string BankId { get; set; }
        public string BankAccountNumber { get; set; }
        public BankAccountType BankAccountType { get; set; }

        public BankInformation() { }

        /// <summary>An ACH profile's account as EcommerceDataProvider reads it from the EcPaymentProfiles bank-account columns.</summary>
        public BankInformation(TalleRex.Providers.Ecommerce.CustomerPaymentProfileBankAccount account)
        {
            Name = account?.NameOnAccount;
            BankId = account?.AbaRoutingNumber;
            BankAccountNumber = account?.AccountNumber;
            BankAccountType = account?.AccountType == TalleRex.Providers.Ecommerce.CustomerPaymentProfileBankAccountType.Savings ? BankAccountType.S : BankAccountType.D;
        }

        /// <summary>The reverse of the constructor above, for storing an ACH account through the bank-account columns.</summary>
        public static implicit operator TalleRex.Providers.Ecommerce.CustomerPaymentProfileBankAccount(BankInformation bank) => bank == null ? null : new()
        {
            NameOnAccount = bank.Name,
            AbaRoutingNumber = bank.BankId,
            AccountNumber = bank.BankAccountNumber,
            AccountType = bank.BankAccountType == BankAccountType.S ? TalleRex.Providers.Ecommerce.CustomerPaymentProfileBankAccountType.Savings : TalleRex.Providers.Ecommerce.CustomerPaymentProfileBankAccountType.Checking
        };
    }

    /// <summary>The postal address of a payer, payee or bank.</summary>
    public class Address
    {
        public string AddressLine1 { get; set; }
        public string City { get; set; }
        public string StateCode { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
    }
}

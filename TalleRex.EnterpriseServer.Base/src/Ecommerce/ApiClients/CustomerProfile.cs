namespace TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients
{
    /// <summary>
    /// A customer's profile with the payment gateway, as the enterprise server's gateway clients
    /// (IAuthorize) take and return it: the provider contract's profile under this namespace.
    /// </summary>
    public class CustomerProfile : TalleRex.Providers.Ecommerce.CustomerProfile
    {
        public TalleRex.Providers.Ecommerce.CustomerPaymentProfile[] PaymentProfiles { get; set; }
    }
}

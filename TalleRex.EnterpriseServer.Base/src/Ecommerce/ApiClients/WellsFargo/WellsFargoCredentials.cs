namespace TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.WellsFargo
{
    /// <summary>
    /// The Wells Fargo gateway credentials of an e-commerce policy (TalleRex.EnterpriseServer.Code's WellsFargoGateway fills them per
    /// environment; the consumer key and secret get the token, the thumbprint picks the client certificate).
    /// </summary>
    public class WellsFargoCredentials
    {
        public string CompanyId { get; set; }
        public string ConsumerKey { get; set; }
        public string ConsumerSecret { get; set; }
        public string CertificateThumbprint { get; set; }
    }
}

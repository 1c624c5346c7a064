namespace TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients
{
    /// <summary>
    /// Explicit values keep stored profile types stable.
    /// </summary>
    public enum ProfileType
    {
        Authorize = 0,
        WellsFargo = 1,
        ConnectWise = 2,
        // Read by EcommerceController (profiles kept without a gateway profile).
        CreditBalance = 3,
        Service = 4
    }
}

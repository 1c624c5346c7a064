namespace TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients
{
    /// <summary>
    /// Explicit values keep stored profile types stable.
    /// </summary>
    public enum ProfileType
    {
        Authorize = 0,
        WellsFargo = 1,
        ConnectWise = 2
    }
}

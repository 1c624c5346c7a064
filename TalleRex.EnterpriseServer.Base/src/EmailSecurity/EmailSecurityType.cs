namespace TalleRex.EnterpriseServer.Base.EmailSecurity
{
    /// <summary>
    /// Inbound is 0 and Outbound follows implicitly as 1.
    /// </summary>
    public enum EmailSecurityType
    {
        Inbound = 0,
        Outbound,
        // The route type TalleRex.Portal.Modules ExchangeDomainNamesDataTable lists.
        Route = 2
    }
}

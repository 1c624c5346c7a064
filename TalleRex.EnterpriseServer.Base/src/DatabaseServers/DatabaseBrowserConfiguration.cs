namespace TalleRex.EnterpriseServer.Base.DatabaseServers
{
    /// <summary>
    /// The configuration (or logon script) of a package's database browser (the enterprise server fills it).
    /// </summary>
    public class DatabaseBrowserConfiguration
    {
    }
}

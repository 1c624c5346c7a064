namespace TalleRex.EnterpriseServer.Base.DatabaseServers
{
    /// <summary>
    /// The MySQL service host of a package's database resource group (the enterprise server fills it).
    /// </summary>
    public class MySqlServiceHostConfig
    {
    }
}

namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// The name under which the enterprise server's code uses the server agent's StatisticsServer proxy.
    /// </summary>
    public class StatisticsServerProxy : TalleRex.CoreEsToServerProxy.Proxy.StatisticsServer
    {
    }
}

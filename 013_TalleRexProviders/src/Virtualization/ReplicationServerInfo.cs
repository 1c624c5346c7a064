// Copied from 026_TalleRexCoreCommonProvidersBase/src/Virtualization/ReplicationServerInfo.cs under the namespace of the server agent's
// VirtualizationServer2016 service and controller (011, 044).
namespace TalleRex.Providers.Virtualization
{
    /// <summary>
    /// Represents a replication server info.
    /// </summary>
    [AutoDataContract]
    public class ReplicationServerInfo
    {
        /// <summary>
        /// Indicates if server is RS.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Server computer name, as registered on server.
        /// </summary>
        public string ComputerName { get; set; }
    }
}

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

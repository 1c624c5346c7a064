namespace TalleRex.Providers.Virtualization
{
    /// <summary>
    /// A Hyper-V (SCVMM) service's replication role, kept by name in the service's "ReplicaMode" setting: none
    /// (the default), replication enabled, or the replica server that the other services replicate to.
    /// </summary>
    public enum ReplicaMode
    {
        Disabled,
        Enabled,
        Server
    }
}

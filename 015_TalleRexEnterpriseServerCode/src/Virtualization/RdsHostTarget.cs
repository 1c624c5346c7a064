namespace TalleRex.EnterpriseServer.Code.Virtualization
{
    /// <summary>
    /// The RDS host a request names, once IRdsResourceOwnershipValidator.DemandRdsHostOwnership has checked it: the
    /// organization it belongs to (null for a host outside any organization) and the host as the RDS calls address it,
    /// by name and by the server or Azure service that holds it.
    /// </summary>
    public class RdsHostTarget
    {
        public int? ItemId { get; set; }
        public string HostName { get; set; }
        public int? ServerId { get; set; }
        public int? AzureServiceId { get; set; }
    }
}

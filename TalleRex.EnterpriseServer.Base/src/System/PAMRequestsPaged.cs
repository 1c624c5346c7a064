namespace TalleRex.EnterpriseServer.Base.System
{
    /// <summary>
    /// One page of privileged access management (PAM) requests (GetPAMRequestsPaged): the number of all that match,
    /// and the page.
    /// </summary>
    public class PAMRequestsPaged
    {
        public int Count { get; set; }
        public TalleRex.EnterpriseServer.Base.HostedSolution.PrivilegedAccessManagementRequest[] Items { get; set; }
    }
}

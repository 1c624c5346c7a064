namespace TalleRex.EnterpriseServer.Base.System
{
    /// <summary>
    /// One page of access requests (GetAccessRequestsPaged): privileged access requests and documentation access
    /// requests together, the number of all that match, and the page.
    /// </summary>
    public class AccessRequestsPaged
    {
        public int Count { get; set; }
        public AccessRequest[] Items { get; set; }
    }

    /// <summary>
    /// A row of GetAccessRequestsPaged: a privileged access request (RequestType 100) or a documentation access request
    /// (RequestType is the record's LinkedItemType, LinkedItemId and ItemName name the record).
    /// </summary>
    public class AccessRequest : TalleRex.EnterpriseServer.Base.HostedSolution.PrivilegedAccessManagementRequest
    {
        public int RequestType { get; set; }
        public int LinkedItemId { get; set; }
        public string ItemName { get; set; }
    }
}

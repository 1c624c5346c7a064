namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// One problem found on an extension's caller id or DID routing.
    /// </summary>
    public class PbxMisconfigurationIssue
    {
        public PbxMisconfigurationIssueType IssueType { get; set; }
        public string Description { get; set; }
    }
}

namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// An extension a bulk link could not link, and why.
    /// </summary>
    public class PbxBulkLinkFailure
    {
        public int RenvedorExtensionId { get; set; }
        public string Reason { get; set; }
    }
}

namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// An extension a bulk unlink could not unlink, and why.
    /// </summary>
    public class PbxBulkUnlinkFailure
    {
        public int RenvedorExtensionId { get; set; }
        public string Reason { get; set; }
    }
}

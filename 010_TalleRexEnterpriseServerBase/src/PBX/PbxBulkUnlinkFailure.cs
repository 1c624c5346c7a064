namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// An extension a bulk unlink could not unlink, and why. Written from its callers (015's RenvedorPbxServerController, 023's esRenvedorPbx).
    /// </summary>
    public class PbxBulkUnlinkFailure
    {
        public int RenvedorExtensionId { get; set; }
        public string Reason { get; set; }
    }
}

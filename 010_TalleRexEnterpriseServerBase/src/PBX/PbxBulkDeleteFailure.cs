namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// An extension a bulk delete could not delete, and why. Written from its callers (015's RenvedorPbxServerController, 023's esRenvedorPbx).
    /// </summary>
    public class PbxBulkDeleteFailure
    {
        public int RenvedorExtensionId { get; set; }
        public string Reason { get; set; }
    }
}

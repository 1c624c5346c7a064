namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// An extension a bulk delete could not delete, and why.
    /// </summary>
    public class PbxBulkDeleteFailure
    {
        public int RenvedorExtensionId { get; set; }
        public string Reason { get; set; }
    }
}

namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// One extension to link to one user in a bulk link. Written from its callers (015's RenvedorPbxServerController, 023's esRenvedorPbx).
    /// </summary>
    public class PbxExtensionLinkRequest
    {
        public int RenvedorExtensionId { get; set; }
        public int AccountId { get; set; }
    }
}

namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// An organization of the space that no PBX tenant serves yet. Written from its callers (015's RenvedorPbxServerController, 023's esRenvedorPbx).
    /// </summary>
    public class PbxAvailableOrg
    {
        public int OrgItemId { get; set; }
        public string Name { get; set; }
    }
}

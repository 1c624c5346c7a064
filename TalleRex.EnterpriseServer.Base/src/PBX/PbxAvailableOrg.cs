namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// An organization of the space that no PBX tenant serves yet.
    /// </summary>
    public class PbxAvailableOrg
    {
        public int OrgItemId { get; set; }
        public string Name { get; set; }
    }
}

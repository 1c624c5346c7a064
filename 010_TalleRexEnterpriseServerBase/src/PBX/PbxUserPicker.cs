namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// A user of the tenant's organization offered for linking. Written from its callers (015's RenvedorPbxServerController, 023's esRenvedorPbx).
    /// </summary>
    public class PbxUserPicker
    {
        public int AccountId { get; set; }
        public string DisplayName { get; set; }
        public string UserPrincipalName { get; set; }
    }
}

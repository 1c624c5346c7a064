namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// An existing Teams voice object offered for linking: its identity and a one-line summary. Written from its callers (015's RenvedorPbxServerController, 023's esRenvedorPbx).
    /// </summary>
    public class PbxVoicePolicyPicker
    {
        public string Identity { get; set; }
        public string Summary { get; set; }
    }
}

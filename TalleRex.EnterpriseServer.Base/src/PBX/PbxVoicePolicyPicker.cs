namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// An existing Teams voice object offered for linking: its identity and a one-line summary.
    /// </summary>
    public class PbxVoicePolicyPicker
    {
        public string Identity { get; set; }
        public string Summary { get; set; }
    }
}

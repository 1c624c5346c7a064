namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// One configured value of a Teams voice object, shown as label and text.
    /// </summary>
    public class PbxVoicePolicyDetail
    {
        public string Label { get; set; }
        public string Value { get; set; }
    }
}

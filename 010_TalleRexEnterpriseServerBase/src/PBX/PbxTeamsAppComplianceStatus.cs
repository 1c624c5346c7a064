namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// Compliant = 0, so a default value reads as compliant.
    /// </summary>
    public enum PbxTeamsAppComplianceStatus
    {
        Compliant = 0,
        PartialConsent = 1,
        MissingPermissions = 2,
        Unreachable = 3,
    }
}

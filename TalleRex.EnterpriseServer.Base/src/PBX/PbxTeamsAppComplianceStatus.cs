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
        // RenvedorPbxServerController: the app is not found in Entra; not compliant with no missing permission named.
        AppMissing = 4,
        Unknown = 5,
    }
}

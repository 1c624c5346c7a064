namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    public enum CloudUpdateModeEnum
    {
        /// <summary>
        /// WindowsUpdate = 0 and Wsus = 1 share their numbers with CloudUpdateFallbackModeEnum.
        /// </summary>
        WindowsUpdate = 0,
        Wsus,
        Wufb,
        Autopatch,
        // Names that TalleRex.EnterpriseServer.Code's MicrosoftOnlineServicesController uses.
        WUFB = Wufb,
        // MicrosoftOnlineServicesController.ProfileTemplates's names: the update rings managed by policy (its comment: WufbPolicyManaged = Windows Update for Business, AutopatchPolicyManaged = Microsoft Autopatch).
        WufbPolicyManaged = Wufb,
        AutopatchPolicyManaged = Autopatch
    }
}

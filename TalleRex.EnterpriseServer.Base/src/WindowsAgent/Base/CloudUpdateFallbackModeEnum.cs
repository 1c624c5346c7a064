namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    public enum CloudUpdateFallbackModeEnum
    {
        /// <summary>
        /// The numbers match the first two members of CloudUpdateModeEnum, 0 and 1.
        /// </summary>
        WindowsUpdate = 0,
        Wsus,
        // A name that TalleRex.EnterpriseServer.Code's MicrosoftOnlineServicesController uses: no fallback.
        None = 2
    }
}

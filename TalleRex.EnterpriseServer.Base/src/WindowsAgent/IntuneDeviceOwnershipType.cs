namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum IntuneDeviceOwnershipType
    {
        /// <summary>
        /// Both is its own value, 2, not a flag combination of Personal and Corporate.
        /// </summary>
        Personal = 0,
        Corporate = 1,
        Both = 2,
        // A name that TalleRex.EnterpriseServer.Code's MicrosoftOnlineServicesController.DevicesGroupsSync uses: matches only devices
        // without a recorded ownership.
        No = 3
    }
}

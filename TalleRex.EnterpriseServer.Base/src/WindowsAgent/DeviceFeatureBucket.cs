namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    // One priority bucket per device: presentation derived from the device's
    // failing features. Anything failing that isn't listed below falls under .Ok.
    public enum DeviceFeatureBucket
    {
        /// <summary>
        /// The bucket values run from 0 to 3. Any other failing feature maps to Ok = 0, so 0 does
        /// not prove nothing failed.
        /// </summary>
        Ok            = 0,
        MissingUpdates = 1,
        NotMeetingSla = 2,
        EndOfServicing = 3,
    }
}

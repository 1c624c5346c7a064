namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands
{
    /// <summary>
    /// Command to set Windows power/timeout settings on the Windows agent.
    /// </summary>
    public class SetPowerSettingsCommand
    {
        /// <summary>
        /// System sleep timeout in minutes (AC power).
        /// 0 = Never sleep
        /// </summary>
        public int SleepTimeout { get; set; }

        /// <summary>
        /// System sleep timeout in minutes (DC power).
        /// 0 = Never sleep
        /// </summary>
        public int SleepTimeoutDCPower { get; set; }

        /// <summary>
        /// Display turn-off timeout in minutes (AC power).
        /// </summary>
        public int DisplayTimeout { get; set; }

        /// <summary>
        /// Display turn-off timeout in minutes (DC power).
        /// </summary>
        public int DisplayTimeoutDCPower { get; set; }
    }
}

/*
 * A plain class of four integer timeouts, for sleep and for display, each in a default and a
 * DC-power variant.
 */
namespace TalleRex.Providers.WinAgent.Commands
{
    public class SetPowerSettingsCommand
    {
        public int SleepTimeout { get; set; }

        public int SleepTimeoutDCPower { get; set; }

        public int DisplayTimeout { get; set; }

        public int DisplayTimeoutDCPower { get; set; }
    }
}

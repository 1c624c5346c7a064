/*
 * Four integer timeouts, sleep and display, each with a DCPower counterpart; all default to 0.
 */
namespace TalleRex.Core.Common.Providers.Base.WinAgent.Commands
{
    public class SetPowerSettingsCommand
    {
        public int SleepTimeout { get; set; }

        public int SleepTimeoutDCPower { get; set; }

        public int DisplayTimeout { get; set; }

        public int DisplayTimeoutDCPower { get; set; }
    }
}

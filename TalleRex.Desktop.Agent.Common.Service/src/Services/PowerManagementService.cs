using System.Diagnostics;
using TalleRex.Desktop.Agent.Common.Services;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// Sets the active power plan's sleep and display timeouts (minutes, 0 = never) for mains (AC)
    /// or battery (DC) power through powercfg.
    /// </summary>
    public class PowerManagementService : Singleton<PowerManagementService>
    {
        private PowerManagementService()
        {
        }

        public void SetSleepTimeout(int minutes, bool acPower)
        {
            Change(acPower ? "standby-timeout-ac" : "standby-timeout-dc", minutes);
        }

        public void SetDisplayTimeout(int minutes, bool acPower)
        {
            Change(acPower ? "monitor-timeout-ac" : "monitor-timeout-dc", minutes);
        }

        private void Change(string setting, int minutes)
        {
            Log.Info($"powercfg /change {setting} {minutes}");
            ProcessService.Inst.StartProcess("powercfg", $"/change {setting} {minutes}", ProcessWindowStyle.Hidden, true, false, true);
        }
    }
}

using System.Linq;
using System.Security.Principal;

namespace TalleRex.Desktop.Agent.Common.User.Services
{
    /// <summary>
    /// Asks the agent service for the signed-in user's disk cleanup task, and to run it at once
    /// when forced.
    /// </summary>
    public class UserWindowsCleanupService : Singleton<UserWindowsCleanupService>
    {
        private UserWindowsCleanupService()
        {
        }

        public void SetCleanupScheduler()
        {
            SetCleanupScheduler(false);
        }

        public void SetCleaunupSchedulerRunForced()
        {
            SetCleanupScheduler(true);
        }

        private void SetCleanupScheduler(bool runTask)
        {
            var user = WindowsIdentity.GetCurrent();
            var service = Singleton<ServiceManagerProvider>.Inst.GetServiceManager();
            var taskName = $"{service.GetPoweredByText()} Disk Cleanup {user.Name.Split('\\').Last()}";
            Log.Info($"SetCleanupScheduler: {taskName} (run now: {runTask})");
            service.CreateCleanupUserScheduledTask(taskName, user.Name, user.User?.Value, runTask);
        }
    }
}

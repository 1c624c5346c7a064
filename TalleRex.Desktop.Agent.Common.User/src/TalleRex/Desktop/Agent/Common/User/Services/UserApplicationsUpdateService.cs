using System.Linq;
using System.Security.Principal;

namespace TalleRex.Desktop.Agent.Common.User.Services
{
    /// <summary>
    /// Asks the agent service for the signed-in user's winget update task (named after the
    /// service's "{brand} Winget Updates" tasks, with the user's name added).
    /// </summary>
    public class UserApplicationsUpdateService : Singleton<UserApplicationsUpdateService>
    {
        private UserApplicationsUpdateService()
        {
        }

        public void SetWingetScheduler()
        {
            var user = WindowsIdentity.GetCurrent();
            var service = Singleton<ServiceManagerProvider>.Inst.GetServiceManager();
            var taskName = $"{service.GetPoweredByText()} Winget Updates {user.Name.Split('\\').Last()}";
            Log.Info("SetWingetScheduler: " + taskName);
            service.CreateWingetUserScheduledTask(taskName, user.Name, user.User?.Value);
        }
    }
}

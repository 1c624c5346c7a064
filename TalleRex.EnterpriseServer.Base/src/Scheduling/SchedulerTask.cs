using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Tasks;

namespace TalleRex.EnterpriseServer.Base.Scheduling
{
    /// <summary>
    /// The base of every scheduler task: the scheduler creates the task through dependency injection
    /// and runs <see cref="DoWorkAsync"/>; a cancelled run gets <see cref="OnCancel"/>.
    /// </summary>
    public abstract class SchedulerTask
    {
        public abstract Task DoWorkAsync();

        public virtual void OnCancel(BackgroundTask backgroundTask)
        {
        }
    }
}

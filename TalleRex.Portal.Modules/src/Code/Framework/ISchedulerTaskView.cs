using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.Code.Framework
{
    /// <summary>
    /// Carries the parameters of a scheduled task between the view and its host.
    /// </summary>
    public interface ISchedulerTaskView
    {
        /// <summary>
        /// Sets the parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        void SetParameters(ScheduleTaskParameterInfo[] parameters);

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        ScheduleTaskParameterInfo[] GetParameters();

        /// <summary>
        /// Tells the host whether this view may set parameters when the schedule is new. The
        /// property name stays as written.
        /// </summary>
        bool AllowSetParrametersForNewSchedule { get; }
    }
}

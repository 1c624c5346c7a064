using System;
using System.Threading;

namespace TalleRex.EnterpriseServer.Code.Tasks
{
    /// <summary>
    /// Singleton for holding the cancellation tokens for tasks.
    /// </summary>
    public interface ITaskInterruptionSingleton
    {
        /// <summary>
        /// Sub-threads are tracked by Thread object only. Task threads are keyed by a Guid.
        /// </summary>
        void AddSubThread(Thread subThread);
        void RemoveSubThread(Thread subThread);
        void AddTaskThread(Guid threadGuid, Thread taskThread);
        void InterruptionPoint(Guid threadGuid);
        void InterruptionPoint(Guid threadGuid, Action onCanceled);
        void SetCancellationForTask(Guid taskGuid, Action onCancelling);
        /// <summary>
        /// Takes the task controller, so clearing a thread can also touch stored task state.
        /// </summary>
        void ClearThread(Guid threadGuid, ITaskController taskController);
        bool TaskThreadExists(Guid threadGuid);
        bool CancelAll(TimeSpan timeout);

        // Returns the CancellationToken for a thread.
        CancellationToken GetCancellationToken(Guid threadGuid);
    }
}

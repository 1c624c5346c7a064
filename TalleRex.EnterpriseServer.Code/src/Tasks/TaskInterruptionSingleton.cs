using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace TalleRex.EnterpriseServer.Code.Tasks
{
    /// <summary>
    /// The cancellation of every task thread of this process, keyed by the task's async-local Guid
    /// (ServiceCollectionHelper registers it as a singleton). A cancelled task stops at its next
    /// interruption point, on its own thread.
    /// </summary>
    public class TaskInterruptionSingleton : ITaskInterruptionSingleton
    {
        private readonly ConcurrentDictionary<Guid, TaskCancellation> _taskThreads = new ConcurrentDictionary<Guid, TaskCancellation>();

        // What SetCancellationForTask asks the task to do on its own thread before it stops.
        private readonly ConcurrentDictionary<Guid, Action> _onCancelling = new ConcurrentDictionary<Guid, Action>();

        private readonly ConcurrentDictionary<Thread, bool> _subThreads = new ConcurrentDictionary<Thread, bool>();

        public void AddSubThread(Thread subThread)
        {
            _subThreads[subThread] = true;
        }

        public void RemoveSubThread(Thread subThread)
        {
            _subThreads.TryRemove(subThread, out _);
        }

        /// <summary>
        /// A thread added again under the same Guid keeps the earlier cancellation, so a stop asked
        /// for before still holds.
        /// </summary>
        public void AddTaskThread(Guid threadGuid, Thread taskThread)
        {
            _taskThreads.AddOrUpdate(threadGuid,
                _ => new TaskCancellation(taskThread),
                (_, previous) => new TaskCancellation(taskThread, previous));
        }

        public void InterruptionPoint(Guid threadGuid)
        {
            InterruptionPoint(threadGuid, null);
        }

        /// <summary>
        /// Throws OperationCanceledException when the task was cancelled, after running the action
        /// SetCancellationForTask left and then onCanceled.
        /// </summary>
        public void InterruptionPoint(Guid threadGuid, Action onCanceled)
        {
            if (!_taskThreads.TryGetValue(threadGuid, out TaskCancellation cancellation) || !cancellation.IsCanceled)
                return;

            if (_onCancelling.TryRemove(threadGuid, out Action onCancelling))
                onCancelling?.Invoke();

            onCanceled?.Invoke();
            cancellation.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Only asks for the cancellation: the task stops at its next interruption point. A Guid
        /// with no task thread gets one entry, so the thread that adds itself later stops too.
        /// </summary>
        public void SetCancellationForTask(Guid taskGuid, Action onCancelling)
        {
            if (onCancelling != null)
                _onCancelling[taskGuid] = onCancelling;

            _taskThreads.GetOrAdd(taskGuid, _ => new TaskCancellation(null)).Cancel();
        }

        /// <summary>
        /// The stored task state is left to the task manager, which completes the task itself.
        /// </summary>
        public void ClearThread(Guid threadGuid, ITaskController taskController)
        {
            _onCancelling.TryRemove(threadGuid, out _);
            if (_taskThreads.TryRemove(threadGuid, out TaskCancellation cancellation))
                cancellation.Dispose();
        }

        public bool TaskThreadExists(Guid threadGuid)
        {
            return _taskThreads.ContainsKey(threadGuid);
        }

        /// <summary>
        /// Cancels every task and waits up to the timeout, in all, for the task threads and sub-threads
        /// to end. True when all of them ended in time.
        /// </summary>
        public bool CancelAll(TimeSpan timeout)
        {
            foreach (TaskCancellation cancellation in _taskThreads.Values)
                cancellation.Cancel();

            Stopwatch watch = Stopwatch.StartNew();
            var threads = _taskThreads.Values.Select(c => c.TaskMainThread).Concat(_subThreads.Keys)
                .Where(t => t != null && t != Thread.CurrentThread).Distinct().ToList();

            foreach (Thread thread in threads)
            {
                TimeSpan left = timeout - watch.Elapsed;
                if (left < TimeSpan.Zero) left = TimeSpan.Zero;
                if (thread.IsAlive && !thread.Join(left))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// CancellationToken.None for a Guid that has no task thread.
        /// </summary>
        public CancellationToken GetCancellationToken(Guid threadGuid)
        {
            return _taskThreads.TryGetValue(threadGuid, out TaskCancellation cancellation)
                ? cancellation.Token
                : CancellationToken.None;
        }
    }
}

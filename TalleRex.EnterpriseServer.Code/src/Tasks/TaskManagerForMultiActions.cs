/*
 * Runs one action per item on sub-threads from the task manager in batches, starting each batch
 * and waiting for it to finish before building the next. A shared LockingOperations instance
 * tracks live threads: AddThread is called before each start and RemoveThread in each thread's
 * finally block. A cancellation from any thread is kept and rethrown after its batch, while other
 * errors are only logged.
 */
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.System;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace TalleRex.EnterpriseServer.Code.Tasks;

public class TaskManagerForMultiActions
{
    private readonly ITaskManager _taskManager;
    private OperationCanceledException _canceledException;

    private readonly LockingOperations _lockingOperations;

    private readonly int _maxThreadsNumber;

    public TaskManagerForMultiActions(ITaskManager taskManager, ISystemController systemController)
    {
        _taskManager = taskManager;
        _lockingOperations = new LockingOperations();
        // A missing MaxThreadsNumber gives 0. With 0 the batch check is true after every item, so
        // the items run one at a time.
        _maxThreadsNumber = systemController
            .GetSystemSettingsInternal("MultithreadingSettings", true)
            .GetInt("MaxThreadsNumber", 0);
    }

    public void RunActionsMultithreaded<T>(List<T> itemsIds, Action<T> action)
    {
        var tasks = new List<Thread>();
        _canceledException = null;

        foreach (var itemId in itemsIds)
        {
            var task = _taskManager.CreateSubThread(
                () =>
                {
                    try
                    {
                        action(itemId);
                    }
                    catch (OperationCanceledException ex)
                    {
                        // Only one cancellation is kept. A later one overwrites an earlier one,
                        // and the stored exception is rethrown once the batch ends.
                        _canceledException = ex;
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, "Scheduler error (RunBackgroundTask)");
                    }
                    finally
                    {
                        _lockingOperations.RemoveThread();
                    }
                });
            tasks.Add(task);

            // For example, a limit of 4 and 10 items gives batches of 4, 4 and 2.
            if (tasks.Count >= _maxThreadsNumber)
            {
                StartThreadsAndWait(_lockingOperations, tasks);
                tasks.Clear();
            }
        }

        if (tasks.Any())
        {
            StartThreadsAndWait(_lockingOperations, tasks);
            tasks.Clear();
        }
    }

    private void StartThreadsAndWait(LockingOperations lockingOperations, List<Thread> tasks)
    {
        foreach (var task in tasks)
        {
            try
            {
                lockingOperations?.AddThread();
                task.Start();
            }
            catch (Exception)
            {
                // Undoes the count for a thread that failed to start, so the wait loop does not
                // stall on it.
                lockingOperations?.RemoveThread();
                throw;
            }
        }

        // Polls once a second instead of joining the threads. The body always runs at least once,
        // so each batch takes at least a second.
        do
        {
            Thread.Sleep(1000);
        } while (lockingOperations?.ThreadsCount > 0);

        if (_canceledException != null)
        {
            // Throwing here skips any batches that have not yet started.
            throw _canceledException;
        }
    }

    public void AddItemsToList<T>(List<T> items, List<T> list)
    {
        _lockingOperations?.AddItemsToList(items, list);
    }
}

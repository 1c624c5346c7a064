/*
 * Runs an action for each item on sub-threads created through the task manager. Items run in
 * batches no larger than the configured MaxThreadsNumber, and each batch finishes before the next
 * starts. The background task Guid is read from the creating thread's named data slot and copied
 * into every sub-thread, so their logging reaches the same task. A shared LockingOperations
 * counter tracks running threads: StartThreadsAndWait raises it for each start, and each thread
 * lowers it in finally.
 */
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Subtask;
using TalleRex.EnterpriseServer.Code.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace TalleRex.EnterpriseServer.Code.Tasks
{
	public class TaskManagerForMultiActions
	{
		private int _maxThreadsNumber;
		private LockingOperations _lockingOperations;
		private Guid? _taskGuid;

		private readonly Lazy<ITaskManager> _taskManager;

		public TaskManagerForMultiActions(Lazy<ITaskManager> taskManager, Lazy<ISystemController> systemController)
		{
			_taskManager = taskManager;
			_lockingOperations = new LockingOperations();
			// The slot is per-thread, so this reads the Guid of the thread constructing the
			// object. If none is set, it is null and sub-threads get no task Guid.
			_taskGuid = (Guid?)Thread.GetData(Thread.GetNamedDataSlot("BackgroundTaskGuid"));
			// With MaxThreadsNumber 4 and 10 items, batches of 4, 4 and 2 run. A value of 0 or
			// below makes every batch a single thread.
			_maxThreadsNumber = systemController.Value.GetSystemSettings("MultithreadingSettings").GetInt("MaxThreadsNumber");
		}

		public void RunActionsMultithreaded(List<int> itemsIds, Action<int> action)
		{
			List<Thread> threads = new List<Thread>();
			foreach (var itemId in itemsIds)
			{
				var thread = _taskManager.Value.CreateSubThread(_taskGuid, () =>
				{
					try
					{
						if (_taskGuid != null)
							Thread.SetData(Thread.GetNamedDataSlot("BackgroundTaskGuid"), _taskGuid);
						action(itemId);
					}
					catch (Exception ex)
					{
						// Errors are logged, not rethrown, so one failing item does not stop the
						// rest of the batch.
						_taskManager.Value.WriteError(ex, "Scheduler error (RunBackgroundTask)");
					}
					finally
					{
						// Keeps the counter balanced with AddThread in StartThreadsAndWait, even
						// when the action throws.
						_lockingOperations.RemoveThread();
					}
				});
				threads.Add(thread);

				if (threads.Count >= _maxThreadsNumber)
				{
					StartThreadsAndWait(_lockingOperations, threads);
					threads.Clear();
				}
			}
			if (threads.Any())
			{
				StartThreadsAndWait(_lockingOperations, threads);
				// Sub-threads are deleted only here, after the final partial batch. When the item
				// count is an exact multiple of the batch size, this block is skipped.
				if (_taskGuid != null)
					_taskManager.Value.DeleteSubThreads((Guid)_taskGuid);
				threads.Clear();
			}
		}
		/// <summary>
		/// Same batching as the int overload, for reference-type items.
		/// </summary>
		public void RunActionsMultithreaded<T>(List<T> itemsIds, Action<T> action) where T : class
		{
			List<Thread> threads = new List<Thread>();
			foreach (var itemId in itemsIds)
			{
				var thread = _taskManager.Value.CreateSubThread(_taskGuid, () =>
				{
					try
					{
						if (_taskGuid != null)
							Thread.SetData(Thread.GetNamedDataSlot("BackgroundTaskGuid"), _taskGuid);
						action(itemId);
					}
					catch (Exception ex)
					{
						_taskManager.Value.WriteError(ex, "Scheduler error (RunBackgroundTask)");
					}
					finally
					{
						_lockingOperations.RemoveThread();
					}
				});
				threads.Add(thread);

				if (threads.Count >= _maxThreadsNumber)
				{
					StartThreadsAndWait(_lockingOperations, threads);
					threads.Clear();
				}
			}
			if (threads.Any())
			{
				StartThreadsAndWait(_lockingOperations, threads);
				if (_taskGuid != null)
					_taskManager.Value.DeleteSubThreads((Guid)_taskGuid);
				threads.Clear();
			}
		}

		private void StartThreadsAndWait(LockingOperations lockingOperations, List<Thread> tasks)
		{
			foreach (var t in tasks)
			{
				try
				{
					// The count is raised before Start, so the wait loop cannot see zero for a
					// thread that is starting. If Start throws, the count is lowered and the
					// exception propagates, leaving the rest of the batch unstarted.
					lockingOperations?.AddThread();
					t.Start();
				}
				catch (Exception)
				{
					lockingOperations?.RemoveThread();
					throw;
				}
			}
			while (true)
			{
				// Polls once a second until the counter is zero and no thread in the batch is
				// alive, so every batch takes at least one second.
				Thread.Sleep(1000);
				if ((lockingOperations != null && lockingOperations.ThreadsCount > 0) || tasks.Any(t => t.IsAlive))
					continue;
				break;
			}
		}

		/// <summary>
		/// Actions can use this to add items to a list through the same LockingOperations instance
		/// that counts threads.
		/// </summary>
		public void AddItemsToList<T>(List<T> items, List<T> list)
		{
			if (_lockingOperations != null)
				_lockingOperations.AddItemsToList(items, list);
		}
	}
}

/*
 * Lets synchronous callers block on async work: each delegate is started on the default
 * thread-pool scheduler, its inner task is unwrapped, and then GetAwaiter().GetResult() waits on
 * it, which rethrows the original exception rather than an AggregateException.
 */
using System.Diagnostics.CodeAnalysis;

namespace TalleRex.EnterpriseServer.Code.Common;

public class AsyncUtils
{
	/// <summary>
	/// Default scheduler with no cancellation token, so the delegate runs on the thread pool rather
	/// than on the caller's synchronization context.
	/// </summary>
	private static readonly TaskFactory _myTaskFactory = new(
		CancellationToken.None,
		TaskCreationOptions.None,
		TaskContinuationOptions.None,
		TaskScheduler.Default);

	/// <summary>
	/// Executes an async Task method which has a void return value synchronously
	/// USAGE: AsyncUtils.RunSync(() => AsyncMethod());
	/// </summary>
	[SuppressMessage("Design", "CA1716:Identifiers should not match keywords", Justification = "<Pending>")]
	public static void RunSync(Func<Task> func) =>
		_myTaskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();

	/// <summary>
	/// Executes an async Task&lt;T&gt; method which has a T return type synchronously
	/// USAGE: T result = AsyncUtils.RunSync(() => AsyncMethod&lt;T&gt;());
	/// </summary>
	public static TResult? RunSync<TResult>(Func<Task<TResult?>> func) =>
		_myTaskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
}

/*
 * Keeps a lazily created cancellation token source next to the thread a task runs on. Instances
 * built from a previous one share that one's source, so cancelling either cancels both.
 */
namespace TalleRex.EnterpriseServer.Code.Tasks;

public class TaskCancellation : IDisposable
{
    private CancellationTokenSource _tokenSource;

    public TaskCancellation(Thread thread, TaskCancellation previous = null)
    {
        TaskMainThread = thread;
        // The previous source must exist before it is copied, or this instance would get null and
        // later make a separate, unlinked source.
        previous?.EnsureTokenSource();
        _tokenSource = previous?._tokenSource;
    }

    /// <summary>
    /// False while no source exists yet.
    /// </summary>
    public bool IsCanceled => _tokenSource != null && _tokenSource.Token.IsCancellationRequested;

    public Thread TaskMainThread { get; }

    public CancellationToken Token
    {
        get
        {
            EnsureTokenSource();
            return _tokenSource.Token;
        }
    }

    public void Cancel()
    {
        EnsureTokenSource();
        _tokenSource.Cancel();
    }

    private void EnsureTokenSource()
    {
        if (_tokenSource == null)
        {
            lock (this)
            {
                if (_tokenSource == null) _tokenSource = new CancellationTokenSource();
            }
        }
    }

    public void Dispose()
    {
        _tokenSource?.Dispose();
    }

    public void ThrowIfCancellationRequested()
    {
        _tokenSource?.Token.ThrowIfCancellationRequested();
    }
}

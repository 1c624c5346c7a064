/*
 * Provides a lock usable with await: LockAsync waits on a semaphore created with count 1 and
 * yields a Releaser whose Dispose releases that semaphore, so callers hold the lock for the span
 * of a using block.
 */
using System;
using System.Threading.Tasks;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    public class AsyncLock
    {
        private readonly AsyncSemaphore m_semaphore;
        private readonly Task<Releaser> m_releaser;

        public AsyncLock()
        {
            m_semaphore = new AsyncSemaphore(1);
            m_releaser = Task.FromResult(new Releaser(this));
        }

        public Task<Releaser> LockAsync()
        {
            Task wait = m_semaphore.WaitAsync();
            // When the wait has already finished, the cached completed task is returned, so the
            // uncontended case needs no continuation and no new Releaser.
            if (wait.IsCompleted)
                return m_releaser;
            else
                return wait.ContinueWith((_, state) => new Releaser((AsyncLock)state),
                    this, System.Threading.CancellationToken.None,
                        TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        public struct Releaser : IDisposable
        {
            private readonly AsyncLock m_toRelease;

            internal Releaser(AsyncLock toRelease) { m_toRelease = toRelease; }

            public void Dispose()
            {
                if (m_toRelease != null)
                    m_toRelease.m_semaphore.Release();
            }
        }
    }
}

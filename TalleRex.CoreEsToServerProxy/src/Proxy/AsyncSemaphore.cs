using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// The counting semaphore under <see cref="AsyncLock"/>: WaitAsync completes when a slot is free.
    /// </summary>
    public class AsyncSemaphore
    {
        private readonly SemaphoreSlim _semaphore;

        public AsyncSemaphore(int initialCount)
        {
            _semaphore = new SemaphoreSlim(initialCount);
        }

        public Task WaitAsync()
        {
            return _semaphore.WaitAsync();
        }

        public void Release()
        {
            _semaphore.Release();
        }
    }
}

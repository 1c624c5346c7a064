/*
 * Keeps a shared counter that callers raise and lower around their work. Every read and update
 * goes through one private lock, so increments and decrements from different threads are not lost.
 */
namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers
{
    public class ThreadsCounter
    {
        private readonly object _lockObject = new object();

        private int ThreadsCount { get; set; }

        public void AddThread()
        {
            lock (_lockObject)
            {
                ThreadsCount = ThreadsCount + 1;
            }
        }

        public void RemoveThread()
        {
            lock (_lockObject)
            {
                ThreadsCount = ThreadsCount - 1;
            }
        }

        public int GetThreadsCount()
        {
            lock (_lockObject)
            {
                return ThreadsCount;
            }
        }
    }
}

/*
 * Keeps a shared integer count that threads raise with AddThread and lower with RemoveThread,
 * every read and write under one lock; nothing keeps it from going below zero if removals
 * outnumber additions.
 */
namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving
{
    public class ThreadsCounter
    {
        private readonly object _lockObject = new object();
        private int ThreadsCount { get; set; }

        public void AddThread()
        {
            lock (_lockObject)
            {
                ThreadsCount += 1;
            }
        }

        public void RemoveThread()
        {
            lock (_lockObject)
            {
                ThreadsCount -= 1;
            }
        }

        public int GetThreadsCount()
        {
            int result;
            lock (_lockObject)
            {
                result = ThreadsCount;
            }

            return result;
        }
    }
}

using System;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers
{
    internal class WritePstException : global::System.Exception
    {
        public WritePstException (Exception innerException) : base ("Exception on writing Pst file happened", innerException)
        {
        }
    }

    /// <summary>
    /// AddThread and RemoveThread both take the lock, so the count stays exact
    /// when additions and removals run concurrently.
    /// </summary>
    public class ThreadsCounter
    {
        public int ThreadsCount { get; private set; }

        public void AddThread ()
        {
            lock (_lockObject)
            {
                ThreadsCount++;
            }
        }

        public void RemoveThread ()
        {
            lock (_lockObject)
            {
                ThreadsCount--;
            }
        }

        private readonly object _lockObject = new object ();
    }
}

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
    /// Only RemoveThread takes the lock; AddThread increments without it, so the count is exact
    /// only when additions never race with each other or with removals.
    /// </summary>
    public class ThreadsCounter
    {
        public int ThreadsCount { get; private set; }

        public void AddThread ()
        {
            ThreadsCount++;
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

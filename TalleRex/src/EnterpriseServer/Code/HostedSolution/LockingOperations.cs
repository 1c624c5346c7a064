/*
 * Serializes a shared counter, caller-supplied functions and additions to shared collections
 * through one lock object, so concurrent workers can build a common report without interleaving.
 * Every member takes the same lock, so these operations never overlap one another.
 */
using TalleRex.Core.Common.HostedSolution;
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
    public class LockingOperations
    {
        private readonly object _lockObject = new object();

        /// <summary>
        /// Equals the number of AddThread calls minus RemoveThread calls; it is not clamped, so it
        /// can go negative.
        /// </summary>
        private int _threadsCount;

        public int ThreadsCount
        {
            get
            {
                lock (_lockObject)
                {
                    return _threadsCount;
                }
            }
        }

        public void AddThread()
        {
            lock (_lockObject)
            {
                _threadsCount++;
            }
        }

        public void RemoveThread()
        {
            lock (_lockObject)
            {
                _threadsCount--;
            }
        }

        internal void AddDataToReport(Dictionary<int, string> office365LicensesForUsers, int key, string value)
        {
            lock (_lockObject)
            {
                // Dictionary.Add throws ArgumentException on a duplicate key; the lock is released
                // as the exception propagates.
                office365LicensesForUsers.Add(key, value);
            }
        }

        public T CallFunction<T>(Func<int, T> func, int parameter)
        {
            lock (_lockObject)
            {
                // The function runs while the lock is held, so a slow call blocks every other
                // member. A nested call from the same thread re-enters the lock rather than
                // deadlocking.
                return func(parameter);
            }
        }

        public T CallFunction<T>(Func<OrganizationUserExtra[], T> func, OrganizationUserExtra[] parameter)
        {
            lock (_lockObject)
            {
                return func(parameter);
            }
        }

        public void AddToList<T>(T element, List<T> list)
        {
            lock (_lockObject)
            {
                list.Add(element);
            }
        }

        public void AddItemsToList<T>(List<T> items, List<T> list)
        {
            lock (_lockObject)
            {
                list.AddRange(items);
            }
        }
    }
}

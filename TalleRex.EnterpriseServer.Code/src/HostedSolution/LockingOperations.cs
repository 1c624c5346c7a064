/*
 * Funnels a thread counter, report-dictionary inserts, list appends and delegate calls through one
 * private monitor so parallel workers can share them. Each member takes the same lock, so these
 * calls never overlap across threads.
 */
using System;
using System.Collections.Generic;
using TalleRex.Base.Extensions;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

public class LockingOperations
{
    /// <summary>
    /// The caller's collections are guarded only while every writer goes through this same
    /// instance.
    /// </summary>
    private readonly object _lockObject = new object();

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
            _threadsCount = _threadsCount + 1;
        }
    }

    public void RemoveThread()
    {
        lock (_lockObject)
        {
            _threadsCount = _threadsCount - 1;
        }
    }

    internal void AddDataToReport(IDictionary<int, string> office365LicensesForUsers, int key, string value)
    {
        lock (_lockObject)
        {
            // A duplicate key makes Add throw; the exception leaves the lock released.
            office365LicensesForUsers.Add(key, value);
        }
    }

    public T? CallFunction<T>(Func<int, bool, T> func, int parameter, bool parameter2)
    {
        lock (_lockObject)
        {
            // The delegate runs inside the lock, so a slow func stalls every other member; a null
            // func yields default.
            return func == null ? default : func(parameter, parameter2);
        }
    }

    public T? CallFunction<T>(Func<OrganizationUserExtra[], T?> func, OrganizationUserExtra[] parameter)
    {
        lock (_lockObject)
        {
            return func == null ? default : func(parameter);
        }
    }

    public void AddToList<T>(T element, ICollection<T>? list)
    {
        lock (_lockObject)
        {
            // A null list drops the element without error.
            if (list == default)
            {
                return;
            }

            list.Add(element);
        }
    }

    public void AddItemsToList<T>(IEnumerable<T> items, ICollection<T>? list)
    {
        lock (_lockObject)
        {
            if (list == default)
            {
                return;
            }

            list.AddRange(items);
        }
    }
}

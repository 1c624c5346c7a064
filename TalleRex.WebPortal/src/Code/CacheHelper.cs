/*
 * Keeps per-session values in a static two-level dictionary keyed first by session ID and then by
 * item key, and adds helpers over the per-request Items collection and the ASP.NET application
 * Cache. Get, both Clear overloads and the two-argument Set reach the current session's bucket
 * through the Session property. The ClearAllSessions overloads and the session-ID Set work on
 * every session's bucket, and Reset and ResetAll drop whole buckets.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.SessionState;

namespace TalleRex.WebPortal.Code
{
  public static class CacheHelper
  {
    /// <summary>
    /// Because this is static, buckets outlive requests and every request in the application domain
    /// shares them until Reset, ResetAll or a clear method removes them.
    /// </summary>
    private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, object>> Cache = new ConcurrentDictionary<string, ConcurrentDictionary<string, object>>();

    public static void Reset(string sessionId = null)
    {
      // An explicit sessionId wins; otherwise the current request's session is used. With no
      // request or no session the call does nothing.
      sessionId = sessionId ?? HttpContext.Current?.Session?.SessionID;
      if (sessionId != null)
      {
        ConcurrentDictionary<string, object> val;
        Cache.TryRemove(sessionId, out val);
      }
    }

    public static void ResetAll()
    {
      Cache.Clear();
    }

    public static T Get<T>(string key, Func<T> getter = null)
    {
      if (getter == null)
      {
        object val;

        // Without a getter nothing is added: a missing key gives default(T), and a stored value of
        // another type makes the cast throw.
        if (Session.TryGetValue(key, out val))
        {
          return (T)val;
        }

        return default(T);
      }

      // GetOrAdd may run the getter more than once when threads race on one key, but only one
      // result is stored and returned.
      var value = Session.GetOrAdd(key, k => getter());
      return (T)value;
    }

    public static void ClearAllSessions(Func<string, bool> where)
    {
      // Keys returns a snapshot, so removing entries inside the loop does not disturb the
      // enumeration.
      foreach (var key in Cache.Keys)
      {
        ConcurrentDictionary<string, object> values;
        if (Cache.TryGetValue(key, out values))
        {
          foreach (var sessionKey in values.Keys.Where(where))
          {
            object val;
            values.TryRemove(sessionKey, out val);
          }
        }
      }
    }

    public static void Clear(Func<string, bool> where)
    {
      foreach (var key in Session.Keys.Where(where))
      {
        object val;
        Session.TryRemove(key, out val);
      }
    }

    public static void ClearAllSessions(string key)
    {
      foreach (var sessionKey in Cache.Keys)
      {
        ConcurrentDictionary<string, object> values;
        if (Cache.TryGetValue(sessionKey, out values))
        {
          object val;
          values.TryRemove(key, out val);
        }
      }
    }

    public static void Clear(string key)
    {
      object val;
      Session.TryRemove(key, out val);
    }

    public static void Set<T>(string key, T value)
    {
      Session.AddOrUpdate(key, value, (k, old) => value);
    }


    public static void Set<T>(string sessionId, string key, T value)
    {
      ConcurrentDictionary<string, object> values;

      // Only an existing bucket is updated; for a session with no bucket the value is dropped and
      // no bucket is created.
      if (Cache.TryGetValue(sessionId, out values))
      {
        values.AddOrUpdate(key, value, (k, old) => value);
      }
    }

    /// <summary>
    /// Creates the current session's bucket on first access; HttpContext.Current and its Session
    /// must be non-null or a NullReferenceException is thrown.
    /// </summary>
    private static ConcurrentDictionary<string, object> Session =>
      Cache.GetOrAdd(HttpContext.Current.Session.SessionID, key => new ConcurrentDictionary<string, object>());

    public static T GetFromHttpContext<T>(string key, Func<T> getter)
    {
      var ctx = HttpContext.Current;
      if (ctx == null)
      {
        return getter();
      }

      var value = ctx.Items[key];
      if (value == null)
      {
        value = ctx.Items[key] = getter();
      }
      return (T)value;
    }

    public static T GetFromHttpContextCache<T>(string key, TimeSpan timeOut, Func<T> getter)
    {
      var ctx = HttpContext.Current;
      if (ctx == null)
      {
        return getter();
      }

      var value = ctx.Cache.Get(key);
      if (value == null)
      {
        value = getter();
        if (value != null)
        {
          // Absolute expiry: with a timeOut of 10 minutes, an entry inserted at 12:00 expires at
          // 12:10 however often it is read. Null results are never inserted, so they are fetched
          // again on each call.
          ctx.Cache.Insert(key, value, null, DateTime.Now.Add(timeOut), System.Web.Caching.Cache.NoSlidingExpiration);
        }
      }
      return (T)value;
    }

    public static void ResetContextCache(string key)
    {
      HttpContext.Current?.Cache.Remove(key);
    }
  }
}

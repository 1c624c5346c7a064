/*
 * Exposes one process-wide ServerConnectionInfoCache through static methods, each of which passes
 * straight to the cache. The cache is created and loaded in the static constructor, so the first
 * use of any member triggers that load.
 */
using System;
using TalleRex.Core.Web;
using System.Linq;
using TalleRex.Extensions;
using TalleRex.Providers;

namespace TalleRex.Core.Web
{
    public static class ServerConnectionInfos
    {
        /// <summary>
        /// Because it is const, its false value is compiled into any code that reads it.
        /// </summary>
        public const bool OnlyAllowAuthorizedServers = false;

        static readonly ServerConnectionInfoCache Cache;
        static ServerConnectionInfos()
        {            
            Cache = new ServerConnectionInfoCache();
            Cache.Load();
        }

        public static void Save()
        {
            Cache.Save();
        }

        public static void Clear()
        {
            Cache.Clear();
        }

        public static void Reset(bool force = false)
        {
            Cache.Reset(force);
        }

        public static void Forget(string url)
        {
            Cache.Forget(url);
        }

        public static void Forget(ServerConnectionInfoInstance info)
        {
            Cache.Forget(info);
        }

        public static bool Refresh(string url)
        {
            return Cache.Refresh(url);
        }

        public static bool IsKnown(string url)
        {
            return Cache.Contains(url);
        }

        public static ServerConnectionInfoInstance OfKey(string symmetricKeyHash)
        {
            return Cache.OfKey(symmetricKeyHash);
        }

        /// <summary>
        /// Looks up a record by url through the cache indexer; ServerConnectionInfoWrapper.Read
        /// uses this to rebuild its original.
        /// </summary>
        public static ServerConnectionInfoInstance Of(string url)
        {
            return Cache[url];
        }

        public static void Flush()
        {
            Cache.Flush();
        }

        public static void Update(ServerConnectionInfoInstance info)
        {
            Cache.Update(info);
        }

        public static ServerConnectionInfoInstance LocalServer { get { return Cache.LocalServer; } }
        public static ServerConnectionInfoInstance LocalServerCore(string baseUrl)
        {
            return Cache.LocalServerCore(baseUrl);
        }
    }
}

/*
 * COM interop declarations for the Windows Firewall policy: one indexed property that reads or
 * switches the firewall on or off for a profile chosen from the flag enum below.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{

    [ComImport]
    [Guid("98325047-C671-4174-8D81-DEFCD3F03186")]
    [TypeIdentifier]
    public interface INetFwPolicy2
    {
        /// <summary>
        /// IndexerName exposes this indexer as FirewallEnabled, so each get or set takes one
        /// profile, e.g. policy[NET_FW_PROFILE2_PUBLIC].
        /// </summary>
        [IndexerName("FirewallEnabled")]
        [DispId(2)]
        bool this[[In] NET_FW_PROFILE_TYPE2_ profileType] { [DispId(2)]get; [DispId(2)][param: In]set; }
    }

    [TypeIdentifier("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_PROFILE_TYPE2_")]
    public enum NET_FW_PROFILE_TYPE2_
    {
        NET_FW_PROFILE2_DOMAIN = 1,
        NET_FW_PROFILE2_PRIVATE = 2,
        NET_FW_PROFILE2_PUBLIC = 4,
        /// <summary>
        /// Equals int.MaxValue, so it holds every bit of the profile flags above.
        /// </summary>
        NET_FW_PROFILE2_ALL = 2147483647
    }
}

/*
 * Declares the embedded COM interop types for reading and switching the Windows Firewall per
 * network profile: the enum picks a profile and the interface's indexer reads or writes whether
 * the firewall is on for it.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    [TypeIdentifier("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_PROFILE_TYPE2_")]
    public enum NET_FW_PROFILE_TYPE2_
    {
        NET_FW_PROFILE2_DOMAIN = 1,
        NET_FW_PROFILE2_PRIVATE = 2,
        NET_FW_PROFILE2_PUBLIC = 4,
        NET_FW_PROFILE2_ALL = 0x7FFFFFFF
    }
    [ComImport]
    [Guid("98325047-C671-4174-8D81-DEFCD3F03186")]
    [TypeIdentifier]
    public interface INetFwPolicy2
    {
        /// <summary>
        /// The indexer is keyed by profile, so firewall[NET_FW_PROFILE2_PUBLIC] = false writes only
        /// the Public profile's state, through dispatch id 2.
        /// </summary>
        [IndexerName("FirewallEnabled")]
        [DispId(2)]
        bool this[[In] NET_FW_PROFILE_TYPE2_ profileType]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            [param: In]
            set;
        }
    }
}

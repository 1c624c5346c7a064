/*
 * Declares an embedded COM interface for creating profiles and fetching the default one; both
 * members hand back a Profile interface pointer.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ProfMan
{
    [ComImport]
    [Guid("488637EC-1275-4D75-BE16-40630DFD4D76")]
    [TypeIdentifier]
    public interface IProfiles
    {
        /// <summary>
        /// With its optional arguments, Add() alone passes an empty name, false for default
        /// services and dialog, and a parent window of 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Profile Add([In][MarshalAs(UnmanagedType.BStr)] string Name = "", [In] bool AddDefaultServices = false, [In] bool ShowDialog = false, [In] int ParentWindow = 0);

        [DispId(5)]
        Profile DefaultProfile
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}

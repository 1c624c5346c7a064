/*
 * COM interop interface, imported by GUID, for a profiles collection: Add creates and returns a
 * Profile, and DefaultProfile returns the default one, both marshalled as COM interfaces.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ProfMan
{
    [Guid("488637EC-1275-4D75-BE16-40630DFD4D76")]
    [ComImport]
    [TypeIdentifier]
    public interface IProfiles
    {
        /// <summary>
        /// Every parameter has a default, so Add() with no arguments passes an empty name, no
        /// default services, no dialog and a zero parent window value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(3)]
        Profile Add(
          [MarshalAs(UnmanagedType.BStr)][In] string Name = "",
          [In] bool AddDefaultServices = false,
          [In] bool ShowDialog = false,
          [In] int ParentWindow = 0);

        [DispId(5)]
        Profile DefaultProfile { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)][DispId(5)] get; }

    }
}

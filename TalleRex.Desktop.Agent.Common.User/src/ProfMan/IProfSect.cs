/*
 * COM interop interface, imported by GUID, that exposes a profile section as one indexer, which
 * reads or writes a property value keyed by an integer property tag and marshals it as a VARIANT.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ProfMan
{
    [Guid("3E448F19-C34E-4480-9EE8-37DC7497751A")]
    [ComImport]
    [TypeIdentifier]
    public interface IProfSect
    {
        [DispId(5)]
        object this[[In]
      int PropTag] { [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Struct)][DispId(5)] get; [MethodImpl(MethodImplOptions.InternalCall)][DispId(5)][param: In][param: MarshalAs(UnmanagedType.Struct)] set; }
    }
}

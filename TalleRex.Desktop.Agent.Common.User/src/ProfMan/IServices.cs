/*
 * Declares a COM-imported collection of Service objects that callers count, index, add to and
 * delete from, with each member dispatched by its DispId; warning 108, about hiding inherited
 * members, is silenced.
 */
#pragma warning disable 108


namespace ProfMan
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// TypeIdentifier makes this local declaration equivalent to the COM type with the same Guid.
    /// </summary>
    [ComImport, Guid("7F2ADF03-03AF-458A-BD3D-2CDEDED294FA"), 
     TypeIdentifier]
    public interface IServices
    {
        [DispId(1)]
        int Count { [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] get; }
        
        [DispId(2)]
        Service this[[In] int Index] { [return: MarshalAs(UnmanagedType.Interface)][DispId(2), MethodImpl(MethodImplOptions.InternalCall)] get; }
        
        /// <summary>
        /// ShowUI and ParentHandle may be omitted, which passes false and 0.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        Service Add([In, MarshalAs(UnmanagedType.BStr)] string ServiceName, [In, MarshalAs(UnmanagedType.BStr)] string DisplayName, [In, Optional, DefaultParameterValue(false)] bool ShowUI, [In, Optional, DefaultParameterValue(0)] int ParentHandle);
        
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        void Delete([In] int Index);
    }
}

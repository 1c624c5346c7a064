/*
 * Declares an embedded COM collection of Service objects: Count and the integer indexer walk the
 * existing entries, and Add creates a new one from a service name and a display name.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ProfMan
{
    [ComImport]
    [Guid("7F2ADF03-03AF-458A-BD3D-2CDEDED294FA")]
    [TypeIdentifier]
    public interface IServices
    {
        [DispId(1)]
        int Count
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            get;
        }

        [DispId(2)]
        Service this[[In] int Index]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// ShowUI defaults to false and ParentHandle to 0, so a call giving only the two names
        /// passes false and 0 for them.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Service Add([In][MarshalAs(UnmanagedType.BStr)] string ServiceName, [In][MarshalAs(UnmanagedType.BStr)] string DisplayName, [In] bool ShowUI = false, [In] int ParentHandle = 0);
    }
}

/*
 * Declares an embedded COM interface whose indexer reads and writes one profile-section property
 * chosen by its integer property tag, passing each value as a VARIANT so any boxed type can travel
 * through object.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ProfMan
{
    [ComImport]
    [Guid("3E448F19-C34E-4480-9EE8-37DC7497751A")]
    [TypeIdentifier]
    public interface IProfSect
    {
        [DispId(5)]
        object this[[In] int PropTag]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(5)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }
    }
}

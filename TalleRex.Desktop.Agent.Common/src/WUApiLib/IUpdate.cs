/*
 * Declares the embedded COM view of one update: its title, whether its license terms are accepted
 * and whether it is downloaded, plus AcceptEula to accept those terms.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WUApiLib
{
    [ComImport]
    [Guid("6A92B07A-D821-4682-B423-5C805022CC4D")]
    [DefaultMember("Title")]
    [TypeIdentifier]
    public interface IUpdate
    {
        [DispId(0)]
        string Title
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(1610743817)]
        bool EulaAccepted
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610743817)]
            get;
        }

        [DispId(1610743824)]
        bool IsDownloaded
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610743824)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743847)]
        void AcceptEula();
    }
}

/*
 * Declares the embedded COM update searcher: Search takes a criteria string and returns an
 * ISearchResult, and Online is a read-write flag on the searcher.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WUApiLib
{
    [ComImport]
    [Guid("8F45ABF1-F9AE-4B95-A933-F0F66E5056EA")]
    [TypeIdentifier]
    public interface IUpdateSearcher
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743820)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISearchResult Search([In][MarshalAs(UnmanagedType.BStr)] string criteria);

        [DispId(1610743821)]
        bool Online
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610743821)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610743821)]
            [param: In]
            set;
        }
    }
}

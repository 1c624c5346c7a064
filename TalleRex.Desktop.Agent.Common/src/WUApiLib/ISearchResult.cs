/*
 * Declares the embedded COM result of an update search; IUpdateSearcher.Search returns it, and
 * Updates exposes what was found as an UpdateCollection.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WUApiLib
{
    [ComImport]
    [Guid("D40CFF62-E08C-4498-941A-01E25F0FD33C")]
    [TypeIdentifier]
    public interface ISearchResult
    {
        [DispId(1610743811)]
        UpdateCollection Updates
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610743811)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}

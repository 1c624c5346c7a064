/*
 * Declares the embedded COM result of an update installation, telling whether a reboot is needed
 * and giving a result code read as OperationResultCode, such as orcSucceededWithErrors.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WUApiLib
{
    [ComImport]
    [Guid("A43C56D6-7451-48D4-AF96-B6CD2D0D9B7A")]
    [TypeIdentifier]
    public interface IInstallationResult
    {
        [DispId(1610743810)]
        bool RebootRequired
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610743810)]
            get;
        }

        [DispId(1610743811)]
        OperationResultCode ResultCode
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610743811)]
            get;
        }
    }
}

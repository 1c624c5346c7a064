/*
 * Declares the embedded COM interface of the automatic update service: ServiceEnabled reports
 * whether the service is on, and EnableService switches it on.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WUApiLib
{
    [ComImport]
    [Guid("673425bf-c082-4c7c-bdfd-569464b8e0ce")]
    [TypeIdentifier]
    public interface IAutomaticUpdates
    {
        [DispId(1610743814)]
        bool ServiceEnabled
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610743814)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743815)]
        void EnableService();
    }
}

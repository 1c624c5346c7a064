/*
 * Reports this Unix provider as installed when the runtime OS, cast to a local Windows system,
 * reports HasCygwin.
 */
namespace TalleRex.Providers.OS
{
    public class UnixCygwin : Unix
    {
        public override bool IsInstalled()
        {
            return ((Core.ILocalWindowsOperatingSystem)Core.Runtime.OS).HasCygwin;
        }
    }
}

/*
 * Same check as the Cygwin provider, but installation depends on the Windows OS reporting HasWSL.
 */
namespace TalleRex.Providers.OS
{
    public class UnixWsl : Unix
    {
        public override bool IsInstalled()
        {
            return ((Core.ILocalWindowsOperatingSystem)Core.Runtime.OS).HasWSL;
        }
    }
}

// A model type of TalleRex.Providers.Base's namespace (TalleRex.Providers) that TalleRex.Portal.Modules/src/PortalTypes.cs names only as a parameter type of its
// editor interfaces (no member is read) and that no library declares. Were TalleRex.Providers.Base to declare it, this copy would hide
// the library's (CS0436 is silenced).

namespace TalleRex.Providers
{
    public class InstallationInfo
    {
    }
}

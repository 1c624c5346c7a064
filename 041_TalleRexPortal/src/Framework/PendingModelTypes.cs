// A model type of 013's namespace (TalleRex.Providers) that 041/src/PortalTypes.cs names only as a parameter type of its
// editor interfaces (no member is read) and that no library declares. Were 013 to declare it, this copy would hide
// the library's (CS0436 is silenced).

namespace TalleRex.Providers
{
    public class InstallationInfo
    {
    }
}

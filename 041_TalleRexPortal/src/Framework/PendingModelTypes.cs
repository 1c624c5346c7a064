// A model type that 041/src/PortalUtils.cs names only as a parameter type of its editor interfaces (no member is
// read) and that no library declares yet. It belongs to 013 (TalleRex.Providers); asked of its owner. Delete it here once its
// library declares it (CS0436 is silenced, so a copy here would hide the library's).

namespace TalleRex.Providers
{
    public class InstallationInfo
    {
    }
}

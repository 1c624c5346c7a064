// Model types that 041/src/PortalUtils.cs names only as parameter types of its editor interfaces (no member is
// read) and that no library declares yet. They belong to 013 (TalleRex.Providers.*) and 010
// (TalleRex.EnterpriseServer); asked of their owners. Delete each class here once its library declares it
// (CS0436 is silenced, so a copy here would hide the library's).

namespace TalleRex.Providers.Virtualization
{
    public class VirtualMachine
    {
    }
}

namespace TalleRex.Providers
{
    public class InstallationInfo
    {
    }
}

namespace TalleRex.EnterpriseServer
{
    public class PackageSettings
    {
    }
}

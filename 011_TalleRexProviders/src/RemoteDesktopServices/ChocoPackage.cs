// 010's ChocoPackage under the TalleRex.Providers.RemoteDesktopServices.Chocolatey name that 044's
// RemoteDesktopServicesController and this project's RemoteDesktopServices service import; adds nothing to it.
namespace TalleRex.Providers.RemoteDesktopServices.Chocolatey
{
    public class ChocoPackage : TalleRex.EnterpriseServer.Base.RDS.Chocolatey.ChocoPackage
    {
    }
}

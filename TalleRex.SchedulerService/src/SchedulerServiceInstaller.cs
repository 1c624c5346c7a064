using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace TalleRex.SchedulerService
{
    /// <summary>
    /// RunInstaller(true) lets InstallUtil.exe find and run this installer when it loads the
    /// assembly.
    /// </summary>
    [RunInstaller(true)]
    public class SchedulerServiceInstaller : Installer
    {
        public SchedulerServiceInstaller()
        {
            var spi = new ServiceProcessInstaller();
            var si = new ServiceInstaller();

            spi.Account = ServiceAccount.LocalSystem;
            si.DisplayName = "TalleRex Scheduler";
            si.StartType = ServiceStartMode.Automatic;

            // Service Name must be the same as in service configuration
            // installation utility InstallUtil.exe uses it to refer
            // to service in Services database
            si.ServiceName = "TalleRex Scheduler";

            // Both installers are needed: the process installer supplies the LocalSystem account,
            // the service installer registers the named service.
            Installers.Add(spi);
            Installers.Add(si);
        }
    }
}

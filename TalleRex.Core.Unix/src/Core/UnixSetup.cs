/*
 * Unix setup installer whose InstallerLog reads the installer log from a fixed path.
 */
namespace TalleRex.Core
{
    public class UnixSetup : SetupInstaller
    {
        public override string InstallerLog => Files.LoadText("/var/log/tallerex/installer/installer.log");

        public UnixSetup() : base()
        {

        }

    }
}

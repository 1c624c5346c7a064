/*
 * Abstract installer base that adds an OS installer and a plugin installer to TalleRexInstaller.
 * Each instance creates its own pair at construction and exposes OS only as IOSInstaller.
 */
using TalleRex.CoreBase.OS.Launch.Admin;
using TalleRex.CoreBase.OS.Runtime;
using TalleRex.Core.Web.TestTools;
using TalleRex.Core.Common.Providers.Base.OS;
using TalleRex.CoreBase.Core.Configuration;
using TalleRex.Extensions;
using System.Web;
using TalleRex.CoreBase.Core.Configuration.WebConfiguration;

namespace TalleRex.Core
{
    public abstract class SetupInstaller : TalleRexInstaller, ISetupInstaller
    {
        private OSInstaller os = new OSInstaller();
        private PluginInstaller plugins = new PluginInstaller();

        public IOSInstaller OS => os;

        public PluginInstaller Plugins => plugins;
    }

}

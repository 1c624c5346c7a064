// The start of the server agent: marks this program as a server, reads the
// <TalleRex> section of web.config into TalleRex.Core.Settings, starts the assembly loader and registers the Web API 2
// routes, the Basic-auth filter and the settings header (TalleRex.Core.Web.WebApiSetup). TalleRex.Core.Web's Services.Init does this
// and more, but it also builds the WCF bindings (WSHttpSecurity), which Mono's WCF lacks, and registers modules, which
// ASP.NET takes only before the start: under Mono the agent starts with the Web API parts alone.
using System;
using System.Configuration;
using System.Web;
using TalleRex.Core;
using TalleRex.Core.Common.Providers.Base.OS;
using TalleRex.Core.Web;

namespace TalleRex.Server
{
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            TalleRex.Core.Server.Type = ServerTypes.Server;
            var section = ConfigurationManager.GetSection("TalleRex") as TalleRexSection;
            if (section != null)
                Settings.Current = section;
            AssemblyLoader.Init();
            WebApiSetup.InitWebApi();
        }
    }
}

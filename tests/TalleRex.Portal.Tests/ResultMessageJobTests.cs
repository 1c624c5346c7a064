using System;
using System.IO;
using System.Web.Hosting;
using Xunit;

namespace TalleRex.Portal.Tests
{
    /// <summary>
    /// A module's result message under the portal's own shared resources (App_GlobalResources), in a page hosted
    /// through ASP.NET's request pipeline as the served portal runs it.
    /// </summary>
    public class ResultMessageJobTests
    {
        [Fact]
        public void AWrongCodeShowsItsSentenceNotItsNumber()
        {
            var portal = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../041_TalleRexPortal"));
            var app = Path.Combine(Path.GetTempPath(), "portal-message-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(app, "bin"));
            Directory.CreateDirectory(Path.Combine(app, "App_GlobalResources"));
            File.Copy(Path.Combine(portal, "web.config"), Path.Combine(app, "web.config"));
            File.Copy(Path.Combine(portal, "App_GlobalResources/TalleRex_Shared.resx"), Path.Combine(app, "App_GlobalResources/TalleRex_Shared.resx"));
            foreach (var assembly in new[] { typeof(RequestValidationJobTests.PostHost).Assembly, typeof(Microsoft.Owin.Security.CookieAuthenticationModule).Assembly,
                typeof(TalleRexModuleBase).Assembly, typeof(PortalUtils).Assembly, typeof(TalleRex.Providers.Common.ResultObject).Assembly,
                typeof(TalleRex.EnterpriseServer.Base.Common.BusinessErrorCodes).Assembly })
                File.Copy(assembly.Location, Path.Combine(app, "bin", Path.GetFileName(assembly.Location)));
            File.WriteAllText(Path.Combine(app, "Code.aspx"), "<%@ Page Language=\"C#\" Inherits=\"TalleRex.Portal.Tests.WrongCodePage\" %><form runat=\"server\" />");

            var host = (RequestValidationJobTests.PostHost)ApplicationHost.CreateApplicationHost(typeof(RequestValidationJobTests.PostHost), "/", app);
            var answer = host.Request("Code.aspx");

            Assert.True(answer[0] == "200", answer[1]);
            Assert.Contains("alert-danger\">The code is wrong or has expired.", answer[1]);
        }
    }

    /// <summary>A module as the restore-code and two-factor screens are, showing the code a wrong code gives.</summary>
    public class WrongCodePage : System.Web.UI.Page
    {
        protected override void OnLoad(EventArgs e)
        {
            var module = new TalleRexModuleBase();
            module.Controls.Add(new UserControls.SimpleMessageBox());
            Form.Controls.Add(module);
            module.ShowResultMessage(TalleRex.EnterpriseServer.Base.Common.BusinessErrorCodes.ERROR_USER_WRONG_OR_EXPIRED_CODE);
            base.OnLoad(e);
        }
    }
}

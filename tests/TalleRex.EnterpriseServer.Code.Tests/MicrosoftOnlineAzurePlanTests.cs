using System;
using System.Reflection;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // MicrosoftOnlineServicesController's Azure web-app and application reads (.Azure) without the server agent.
    public class MicrosoftOnlineAzurePlanTests
    {
        // The organization's proxy and settings as MicrosoftOnlineServiceUtils hands them out; the proxy points at no
        // server, so any call through it throws.
        public class Utils : DispatchProxy
        {
            public static OrganizationO365Settings Settings;

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                if (targetMethod.Name != nameof(IMicrosoftOnlineServiceUtils.GetMicrosoftOnlineService))
                    throw new InvalidOperationException(targetMethod.Name);
                args[0] = Settings;
                return new MicrosoftOnlineServicesProxy();
            }
        }

        private static MicrosoftOnlineServicesController Controller()
        {
            var utils = DispatchProxy.Create<IMicrosoftOnlineServiceUtils, Utils>();
            return new MicrosoftOnlineServicesController(null, null, null, null, null, null,
                new Defer<IMicrosoftOnlineServiceUtils>(() => utils), null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null);
        }

        [Fact]
        public void ATenantWithoutAnAzurePlanOrTenantIdGetsEmptyListsWithoutAskingTheAgent()
        {
            Utils.Settings = new OrganizationO365Settings();
            var controller = Controller();

            Assert.Empty(controller.GetTenantAppServices(5));
            Assert.Empty(controller.GetTenantAppServiceBackups(5, "rg", "site"));
            Assert.Empty(controller.GetTenantApplicationExpirations(5));
            Assert.Empty(controller.GetTenantServicePrincipalSignInActivitiesPage(5, 500, null).Items);
        }
    }
}

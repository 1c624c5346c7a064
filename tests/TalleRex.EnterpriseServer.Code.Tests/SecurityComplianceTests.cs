using System.Collections.Generic;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.Azure;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class SecurityComplianceTests
    {
        public class Licenses : DispatchProxy
        {
            public static List<O365UserLicense> Rows = new List<O365UserLicense>();

            protected override object Invoke(MethodInfo targetMethod, object[] args) =>
                targetMethod.Name == "GetUserO365Licenses" ? Rows : null;
        }

        private static O365UserLicense License(int accountId, params string[] groups)
        {
            var license = new O365UserLicense { AccountId = accountId };
            if (groups.Length > 0)
            {
                license.ResourceGroups = new List<O365ResourceGroup>();
                foreach (var g in groups)
                    license.ResourceGroups.Add(new O365ResourceGroup { Name = g });
            }
            return license;
        }

        [Fact]
        public void Entra_levels_per_account_take_P2_over_P1_and_Free_without_either()
        {
            var services = new ServiceCollection();
            services.AddSingleton<ITaskInterruptionSingleton, TaskInterruptionSingleton>();
            services.AddScoped<ITaskManager, TaskManager>();
            var taskManager = services.BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<ITaskManager>();
            taskManager.InitAsyncLocalGuid(true);
            var mos = DispatchProxy.Create<IMicrosoftOnlineServicesController, Licenses>();
            Licenses.Rows = new List<O365UserLicense>
            {
                License(1, "MicrosoftEntraIDP1"), License(1, "microsoftentraidp2"),
                License(2, "MicrosoftEntraIDP1", "ExchangeOnline"),
                License(3), License(3, "Intune"),
            };
            var service = new SecurityComplianceService(taskManager, null, new Defer<IMicrosoftOnlineServicesController>(() => mos));

            var levels = service.GetAllUserEntraAdLevels(7);

            Assert.Equal(SecurityComplianceUserEntraAdLevel.EntraIDP2, levels[1]);
            Assert.Equal(SecurityComplianceUserEntraAdLevel.EntraIDP1, levels[2]);
            Assert.Equal(SecurityComplianceUserEntraAdLevel.EntraIDFree, levels[3]);
            Assert.Equal(SecurityComplianceUserEntraAdLevel.EntraIDP2, service.GetUserEntraAdLevel(7, 1));
        }
    }
}

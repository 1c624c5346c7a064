using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.RemoteDesktopServices;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Virtualization;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class VirtualizationServiceRulesTests
    {
        // Server 5 runs RDS services 51 and 52; the VPS2016 services are 1 (storage spaces on) and 2 (off). Any other call fails.
        public class ServersStandIn : global::System.Reflection.DispatchProxy
        {
            protected override object Invoke(global::System.Reflection.MethodInfo method, object[] args) => method.Name switch
            {
                nameof(IServerController.GetServicesByServerIdGroupName) when (int)args[0] == 5 && (string)args[1] == "RDS"
                    => new List<ServiceInfo> { new() { ServiceId = 51 }, new() { ServiceId = 52 } },
                nameof(IServerController.GetServicesByGroupName) when (string)args[0] == "VPS2016"
                    => new List<ServiceInfo> { new() { ServiceId = 1 }, new() { ServiceId = 2 } },
                nameof(IServerController.GetServiceSettings)
                    => new StringDictionary { { "UseStorageSpaces", (int)args[0] == 1 ? "True" : "False" } },
                _ => throw new NotSupportedException(method.Name)
            };
        }

        // Space 9's RDS service is 90.
        public class PackagesStandIn : global::System.Reflection.DispatchProxy
        {
            protected override object Invoke(global::System.Reflection.MethodInfo method, object[] args) =>
                method.Name == nameof(IPackageController.GetPackageServiceId) && (int)args[0] == 9 && (string)args[1] == "RDS"
                    ? 90
                    : throw new NotSupportedException(method.Name);
        }

        private static Defer<IServerController> Servers() => new(() => global::System.Reflection.DispatchProxy.Create<IServerController, ServersStandIn>());

        [Fact]
        public void A_session_host_is_reached_through_its_azure_service_then_its_servers_rds_service_then_the_spaces()
        {
            var rds = new RemoteDesktopServicesController(null, null, null, null,
                new Defer<IPackageController>(() => global::System.Reflection.DispatchProxy.Create<IPackageController, PackagesStandIn>()),
                Servers(), null, null, null, null);

            Assert.Equal(77, rds.GetRemoteDesktopServiceID(9, 5, 77));
            Assert.Equal(51, rds.GetRemoteDesktopServiceID(9, 5, null));
            Assert.Equal(90, rds.GetRemoteDesktopServiceID(9, null, null));
        }

        [Fact]
        public void Only_vps_services_keeping_machines_on_storage_spaces_support_storage()
        {
            var vps = new VirtualizationServerController(null, null, null, null, null, Servers(), null, null, null, null);

            Assert.Equal(new[] { 1 }, vps.GetStorageSupportedServices().Select(s => s.ServiceId));
        }
    }
}

using System;
using System.Collections.Specialized;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.Virtualization2016;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Virtualization;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class ReplicationHelperTests
    {
        // Service 1 does not replicate; service 2 replicates but names no replica server. Any other call fails the test.
        public class ServerSettingsStandIn : global::System.Reflection.DispatchProxy
        {
            protected override object Invoke(global::System.Reflection.MethodInfo method, object[] args) =>
                method.Name == nameof(IServerController.GetServiceSettings) && (int)args[0] == 1
                    ? new StringDictionary { { "ReplicaMode", ReplicaMode.Disabled.ToString() }, { "ReplicaServerId", "7" } }
                    : method.Name == nameof(IServerController.GetServiceSettings) && (int)args[0] == 2
                        ? new StringDictionary { { "ReplicaMode", ReplicaMode.Enabled.ToString() } }
                        : throw new NotSupportedException(method.Name);
        }

        // Space 1 holds the replication quota with 0 allocated, space 2 with 1.
        public class PackageContextStandIn : global::System.Reflection.DispatchProxy
        {
            protected override object Invoke(global::System.Reflection.MethodInfo method, object[] args)
            {
                if (method.Name != nameof(IPackageController.GetPackageContext))
                    throw new NotSupportedException(method.Name);

                var context = new PackageContext();
                context.Quotas["VPS2016.ReplicationEnabled"] = new QuotaValueInfo { QuotaName = "VPS2016.ReplicationEnabled", QuotaAllocatedValue = (int)args[0] - 1 };
                return context;
            }
        }

        private static ReplicationHelper NewHelper()
        {
            var servers = global::System.Reflection.DispatchProxy.Create<IServerController, ServerSettingsStandIn>();
            var packages = global::System.Reflection.DispatchProxy.Create<IPackageController, PackageContextStandIn>();
            return new ReplicationHelper(null, new Defer<IPackageController>(() => packages), new Defer<IServerController>(() => servers),
                new Defer<IUserController>(() => throw new NotSupportedException("no user settings are read")));
        }

        [Fact]
        public void A_service_without_replication_or_without_a_replica_server_gives_no_replica_and_says_why()
        {
            var helper = NewHelper();

            ResultObject notReplicating = new ResultObject { IsSuccess = true };
            Assert.Null(helper.GetReplicaForService(1, ref notReplicating));
            Assert.False(notReplicating.IsSuccess);
            Assert.Equal(new[] { ReplicationHelper.ReplicationNotEnabledError }, notReplicating.ErrorCodes);

            ResultObject noReplicaServer = new ResultObject { IsSuccess = true };
            Assert.Null(helper.GetReplicaInfoForService(2, ref noReplicaServer));
            Assert.Equal(new[] { ReplicationHelper.ReplicaServerNotSetError }, noReplicaServer.ErrorCodes);

            // A machine that never replicated has no replica to remove: no service settings are read.
            helper.CleanUpReplicaServer(new VirtualMachine { ServiceId = 99, VirtualMachineId = "vm-1", ReplicationState = ReplicationState.Disabled });
        }

        [Fact]
        public void Replication_needs_the_spaces_replication_quota()
        {
            var helper = NewHelper();

            ResultObject withoutQuota = new ResultObject { IsSuccess = true };
            helper.CheckReplicationQuota(1, ref withoutQuota);
            Assert.Equal(new[] { ReplicationHelper.ReplicationQuotaError }, withoutQuota.ErrorCodes);

            ResultObject withQuota = new ResultObject { IsSuccess = true };
            helper.CheckReplicationQuota(2, ref withQuota);
            Assert.True(withQuota.IsSuccess);
            Assert.Empty(withQuota.ErrorCodes);
        }
    }
}

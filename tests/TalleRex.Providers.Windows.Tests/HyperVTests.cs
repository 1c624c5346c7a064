using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using TalleRex.Providers.Virtualization;
using TalleRex.Providers.Virtualization.HyperV;
using Xunit;

namespace TalleRex.Providers.Windows.Tests
{
    /// <summary>
    /// HyperV2019 (on the HyperV2012R2 base) whose PowerShell sessions are recorders: each command is kept, the answer
    /// comes from the test.
    /// </summary>
    internal class RecordedHyperV : HyperV2019
    {
        public readonly List<(string Server, Command Command)> Commands = new List<(string, Command)>();
        public Func<Command, object[]> Answer = c => new object[0];
        public Func<Command, object[]> Errors = c => new object[0];

        private class Session : PowerShellManager
        {
            private readonly RecordedHyperV _owner;
            private readonly string _server;

            public Session(RecordedHyperV owner, string server) : base(null, server, new[] { "Hyper-V" })
            {
                _owner = owner;
                _server = server;
            }

            protected override Collection<PSObject> Invoke(Command cmd, out object[] errors)
            {
                _owner.Commands.Add((_server, cmd));
                errors = _owner.Errors(cmd);
                return new Collection<PSObject>(_owner.Answer(cmd).Select(PSObject.AsPSObject).ToList());
            }
        }

        protected override PowerShellManager GetPsManagerByServer(string server) => new Session(this, server);

        protected override PowerShellManager GetPsManagerDefault() => new Session(this, null);

        public Command[] Named(string name) => Commands.Select(c => c.Command).Where(c => c.CommandText == name).ToArray();

        public static object Parameter(Command command, string name) =>
            command.Parameters.FirstOrDefault(p => p.Name == name)?.Value;
    }

    public class HyperVTests
    {
        private static PSObject Vm(string id, string name)
        {
            var vm = new PSObject();
            vm.Properties.Add(new PSNoteProperty("Id", Guid.Parse(id)));
            vm.Properties.Add(new PSNoteProperty("Name", name));
            vm.Properties.Add(new PSNoteProperty("State", "Running"));
            vm.Properties.Add(new PSNoteProperty("CreationTime", new DateTime(2026, 12, 1)));
            vm.Properties.Add(new PSNoteProperty("MemoryStartup", 2048L * 1024 * 1024));
            return vm;
        }

        private const string VmId = "5f1c7a2e-0000-4000-8000-000000000001";

        [Fact]
        public void StartingAMachineFindsItOnTheHostAndStartsIt()
        {
            var provider = new RecordedHyperV { ProviderSettings = new ServiceProviderSettings(new[] { "ServerName=hv1" }) };
            var vm = Vm(VmId, "web01");
            provider.Answer = c => c.CommandText == "Get-VM" ? new object[] { vm } : new object[0];

            // The server agent creates the provider from the type name that the database gives it (Migration4038).
            Assert.True(typeof(HyperV2019).IsAssignableFrom(
                Type.GetType("TalleRex.Providers.Virtualization.HyperV.HyperV2019, TalleRex.Providers.Virtualization.HyperV")));
            IVirtualizationServer2016 server = provider;
            var result = server.ChangeVirtualMachineState(VmId, VirtualMachineRequestedState.Start);

            Assert.Equal(ReturnCode.OK, result.ReturnValue);
            Assert.Equal(new[] { "Get-VM", "Start-VM" }, provider.Commands.Select(c => c.Command.CommandText));
            Assert.All(provider.Commands, c => Assert.Equal("hv1", c.Server));
            Assert.Equal(VmId, RecordedHyperV.Parameter(provider.Named("Get-VM")[0], "Id"));
            Assert.Same(vm, RecordedHyperV.Parameter(provider.Named("Start-VM")[0], "VM"));
        }

        [Fact]
        public void ANewHighlyAvailableMachineIsBuiltSizedAndAddedToTheCluster()
        {
            var provider = new RecordedHyperV
            {
                ProviderSettings = new ServiceProviderSettings(new[] { "RootFolder=D:\\VMs", "HighlyAvailable=true", "Cluster=cl1" })
            };
            provider.Answer = c => c.CommandText == "Get-VM" || c.CommandText == "New-VM" ? new object[] { Vm(VmId, "web01") } : new object[0];
            provider.Errors = c => c.CommandText == "Add-ClusterVirtualMachineRole" ? new object[] { "no cluster" } : new object[0];

            var vm = provider.CreateVirtualMachine("hv2", new VirtualMachine
            {
                Name = "web01", Generation = 2, RamSize = 2048, ProcessorCount = 2,
                VirtualHardDrivePath = new[] { "D:\\VMs\\web01.vhdx", "D:\\VMs\\data.vhdx" }
            });

            Assert.Equal(VmId, vm.VirtualMachineId);
            var newVm = provider.Named("New-VM").Single();
            Assert.Equal("web01", RecordedHyperV.Parameter(newVm, "Name"));
            Assert.Equal(2, RecordedHyperV.Parameter(newVm, "Generation"));
            Assert.Equal(2048L * 1024 * 1024, RecordedHyperV.Parameter(newVm, "MemoryStartupBytes"));
            Assert.Equal("D:\\VMs", RecordedHyperV.Parameter(newVm, "Path"));
            Assert.Equal("D:\\VMs\\web01.vhdx", RecordedHyperV.Parameter(newVm, "VHDPath"));
            Assert.Equal("D:\\VMs\\data.vhdx", RecordedHyperV.Parameter(provider.Named("Add-VMHardDiskDrive").Single(), "Path"));
            Assert.Equal(2, RecordedHyperV.Parameter(provider.Named("Set-VMProcessor").Single(), "Count"));
            Assert.Single(provider.Named("Enable-VMResourceMetering"));
            // The cluster role is added for the machine under its own name; its failure is only logged.
            var role = provider.Named("Add-ClusterVirtualMachineRole").Single();
            Assert.Equal("web01", RecordedHyperV.Parameter(role, "VirtualMachine"));
            Assert.Equal("cl1", RecordedHyperV.Parameter(role, "Cluster"));
            // Without Virtual Machine Manager no availability set is asked for.
            Assert.DoesNotContain(provider.Commands, c => c.Command.CommandText.Contains("-SC"));
        }

        [Fact]
        public void AnUnknownMachineIsAnErrorAndNothingRuns()
        {
            var provider = new RecordedHyperV();

            var error = Assert.Throws<Exception>(() => provider.DeleteVirtualMachine(VmId));

            Assert.Contains(VmId, error.Message);
            Assert.Equal(new[] { "Get-VM" }, provider.Commands.Select(c => c.Command.CommandText));
        }
    }
}
